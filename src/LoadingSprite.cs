/*
 * An empty component with no fields or methods, so it adds no behaviour of its own.
 */
using UnityEngine;

public class LoadingSprite : MonoBehaviour
{
}
