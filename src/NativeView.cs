/*
 * Keeps a native Android view laid over the screen area of this RectTransform. On Android, Start
 * builds a Java bridge from the current activity and the game-menu ad object. Whenever the
 * transform changes, LateUpdate converts its corners to pixel coordinates and sends them across.
 * OnEnable and OnDisable show or hide the native view and flag the rect so it is sent again.
 * OnDestroy releases the native side.
 */
using UnityEngine;

public class NativeView : MonoBehaviour
{
    RectTransform rectTrans;
    AndroidJavaObject bridgeToNative;
    /// <summary>
    /// Reused every frame to avoid allocating a corners array on each update.
    /// </summary>
    Vector3[] cornersBuffer = new Vector3[4];

    void Start()
    {
        if (Application.platform == RuntimePlatform.Android) {
            AndroidJavaClass unityPlayer    = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject androidActivity     = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            int belverioId = AdManager.GetInstance().GetBelverioAdVmid(AdManager.BelverioAdEntry.GameMenu);
            AndroidJavaObject belverioObject= androidActivity.Call<AndroidJavaObject>("getAdObject"  ,belverioId);
            bridgeToNative                  = new AndroidJavaObject("com.unity_native_view.GameMenuAdNativeViewBridge", androidActivity,belverioId,belverioObject);
        }
        rectTrans = GetComponent<RectTransform>();
        print("NativeView:Start");
    }

    void LateUpdate()
    {
        print("NativeView:LateUpdate");
        if (rectTrans.hasChanged) {
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 0
            // gives left and bottom and index 2 gives right and top.
            rectTrans.GetWorldCorners(cornersBuffer);
            var cam=Camera.main;
            for (var i = 0; i < cornersBuffer.Length; i++) {
                cornersBuffer[i]= cam.WorldToScreenPoint(cornersBuffer[i]);
            }
            if (Application.platform == RuntimePlatform.Android) {
                // Unity screen y grows upward while the values sent here are measured from the
                // top. For example, with a pixelHeight of 1920, a top corner at y 1500 is sent as
                // 420 and a bottom corner at y 1200 as 720. The order is left, right, top, bottom.
                bridgeToNative.Call("updateRect",
                    Mathf.RoundToInt(cornersBuffer[0].x),Mathf.RoundToInt(cornersBuffer[2].x),
                    cam.pixelHeight - Mathf.RoundToInt(cornersBuffer[2].y),cam.pixelHeight - Mathf.RoundToInt(cornersBuffer[0].y)
                );
            }
            // Cleared only after sending, so nothing is sent again until the rect moves or the
            // enable or disable handlers set the flag.
            rectTrans.hasChanged = false;
        }
    }

    void OnEnable()
    {
        print("NativeView:OnEnable");
        // The bridge exists only after Start ran on Android, which also guarantees rectTrans is
        // assigned before it is used here.
        if (bridgeToNative != null) {
            bridgeToNative.Call("setVisibleByUnity");
            rectTrans.hasChanged = true;
        }
    }

    void OnDisable()
    {
        print("NativeView:OnDisable");
        if (bridgeToNative != null) {
            bridgeToNative.Call("setGoneByUnity");
            rectTrans.hasChanged = true;
        }
    }

    void OnDestroy()
    {
        if (Application.platform == RuntimePlatform.Android && bridgeToNative != null) {
            bridgeToNative.Call("destroyByUnity");
        }
    }
}
