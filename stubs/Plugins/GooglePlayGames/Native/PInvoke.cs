// Stand-in for Google Play Games' native handle holders (GooglePlayGames.Native.PInvoke): BaseReferenceHolder keeps
// a handle and releases it once through CallDispose; no native video capabilities ever exist here.
using System;
using System.Runtime.InteropServices;

namespace GooglePlayGames.Native.PInvoke
{
    public abstract class BaseReferenceHolder : IDisposable
    {
        private HandleRef selfPointer;
        private bool disposed;

        protected BaseReferenceHolder(IntPtr pointer)
        {
            selfPointer = new HandleRef(this, pointer);
        }

        protected abstract void CallDispose(HandleRef selfPointer);

        protected HandleRef SelfPtr()
        {
            if (disposed)
            {
                throw new InvalidOperationException("Attempted to use object after it was cleaned up");
            }
            return selfPointer;
        }

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                CallDispose(selfPointer);
                selfPointer = new HandleRef(this, IntPtr.Zero);
            }
        }
    }

    public class NativeVideoCapabilities : BaseReferenceHolder
    {
        private NativeVideoCapabilities(IntPtr pointer) : base(pointer)
        {
        }

        /// <summary>
        /// The body is empty, so disposing frees nothing native here, whereas the plug-in's class
        /// releases its native video-capabilities object.
        /// </summary>
        protected override void CallDispose(HandleRef selfPointer)
        {
        }

        public static NativeVideoCapabilities FromPointer(IntPtr pointer)
        {
            return pointer == IntPtr.Zero ? null : new NativeVideoCapabilities(pointer);
        }
    }
}
