/*
 * Starts an external SDK purchase for payKey on each button press.
 */
using UnityEngine;

public class StoreItemToken : MonoBehaviour {
    public string  payKey;
    public void ButtonPress()
    {
        ExternalSDKTools.getInstance().Purchase(payKey, 0, 0);
    }
}
