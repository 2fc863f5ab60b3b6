using System.Collections.Generic;
using System.Runtime.InteropServices;
using AOT;
using UnityEngine;

/// <summary>
/// The device's own alert dialog (iOS). Alerts shown together wait for the user one after another;
/// each answers its callback with the button tapped.
/// </summary>
public class NativeAlert
{
    private delegate void AlertCallbackNative(bool positive);

    private static readonly NativeAlert instance = new NativeAlert();
    // Kept here, because native code calls it when the user answers.
    private static readonly AlertCallbackNative onAlertAnswered = OnAlertAnswered;

    private readonly Queue<NativeAlertCallback> callbacks = new Queue<NativeAlertCallback>();

    public static NativeAlert Instance
    {
        get { return instance; }
    }

    [DllImport("__Internal")]
    private static extern void IOSNativeAlertShow(string message, string positiveTitle, string negativeTitle, AlertCallbackNative cb);

    /// <summary>
    /// A null positive title shows "OK"; a null negative title shows no second button.
    /// </summary>
    public void Show(string message, NativeAlertCallback callback = null, string positiveTitle = null, string negativeTitle = null, bool isCancelable = true)
    {
        Debug.Log("NativeAlert.Show: " + message);
        callbacks.Enqueue(callback);
        IOSNativeAlertShow(message, positiveTitle ?? "OK", negativeTitle, onAlertAnswered);
    }

    [MonoPInvokeCallback(typeof(AlertCallbackNative))]
    private static void OnAlertAnswered(bool positive)
    {
        var callback = instance.callbacks.Dequeue();
        if (callback != null)
        {
            callback(positive ? NativeAlertButton.Positive : NativeAlertButton.Negative);
        }
    }
}
