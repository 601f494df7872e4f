// Stand-in for Google Play Games' native C wrapper (GooglePlayGames.Native.Cwrapper): there is no native library, so
// a video-capture capabilities query holds no native object and reports "not authorized".
using System;
using System.Runtime.InteropServices;

namespace GooglePlayGames.Native.Cwrapper
{
    public static class CommonErrorStatus
    {
        public enum ResponseStatus
        {
            VALID = 1,
            ERROR_NOT_AUTHORIZED = -3
        }
    }

    public static class VideoManager
    {
        public static void VideoManager_GetCaptureCapabilitiesResponse_Dispose(HandleRef self)
        {
        }

        public static CommonErrorStatus.ResponseStatus VideoManager_GetCaptureCapabilitiesResponse_GetStatus(HandleRef self)
        {
            return CommonErrorStatus.ResponseStatus.ERROR_NOT_AUTHORIZED;
        }

        public static IntPtr VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities(HandleRef self)
        {
            return IntPtr.Zero;
        }
    }
}
