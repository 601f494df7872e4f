/*
 * Wraps a native pointer to a capture-capabilities response and exposes its status and video
 * capability data through VideoManager P/Invoke calls. Instances are made through FromPointer,
 * which returns null for a zero pointer. Each accessor passes SelfPtr to its native function.
 * Disposal goes through the base reference holder, which calls CallDispose to release the native
 * response.
 */
using GooglePlayGames.Native.Cwrapper;
using System;
using System.Runtime.InteropServices;

namespace GooglePlayGames.Native.PInvoke
{
    internal class GetCaptureCapabilitiesResponse : BaseReferenceHolder
    {
        internal GetCaptureCapabilitiesResponse(IntPtr selfPointer) : base(selfPointer)
        {
        }

        protected override void CallDispose(HandleRef selfPointer)
        {
            VideoManager.VideoManager_GetCaptureCapabilitiesResponse_Dispose(SelfPtr());
        }

        internal GooglePlayGames.Native.Cwrapper.CommonErrorStatus.ResponseStatus GetStatus()
        {
            return VideoManager.VideoManager_GetCaptureCapabilitiesResponse_GetStatus(SelfPtr());
        }

        /// <summary>
        /// Success means any status greater than zero, so zero and negative statuses count as
        /// failure.
        /// </summary>
        internal bool RequestSucceeded()
        {
            return GetStatus() > 0;
        }

        internal NativeVideoCapabilities GetData()
        {
            // The native capabilities pointer is wrapped through
            // NativeVideoCapabilities.FromPointer.
            return NativeVideoCapabilities.FromPointer(VideoManager.VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities(SelfPtr()));
        }

        internal static GetCaptureCapabilitiesResponse FromPointer(IntPtr pointer)
        {
            // A zero pointer means there is no response, so the caller gets null instead of a
            // wrapper.
            if (pointer.Equals(IntPtr.Zero))
            {
                return null;
            }
            return new GetCaptureCapabilitiesResponse(pointer);
        }
    }
}
