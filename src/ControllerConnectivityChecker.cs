/*
 * Declares a callback that receives a connectivity test's boolean status.
 */
using UnityEngine;

public delegate void TestConnectivityAsyncCallback(bool status);
