/*
 * Reads the device manufacturer and model from android.os.Build when the class is first used; on
 * other platforms both stay null.
 */
using UnityEngine;

public class BuildAndroid
{
    public static string MODEL { get; set; }
    public static string MANUFACTURER { get; set; }

    static BuildAndroid()
    {
        if (Application.platform != RuntimePlatform.Android) return;

        AndroidJavaClass android = new AndroidJavaClass("android.os.Build");
        MANUFACTURER = android.GetStatic<string>("MANUFACTURER");
        MODEL = android.GetStatic<string>("MODEL");
    }
}
