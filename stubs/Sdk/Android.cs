// Stand-in for Unity's Android Java interop, only so that the Android implementations compile: there is no
// Java VM here, and the game picks its Editor implementations on this platform.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => throw new NotSupportedException("no Java VM");
        public void Call(string methodName, params object[] args) => throw new NotSupportedException("no Java VM");
        public T CallStatic<T>(string methodName, params object[] args) => throw new NotSupportedException("no Java VM");
        public void CallStatic(string methodName, params object[] args) => throw new NotSupportedException("no Java VM");
        public T GetStatic<T>(string fieldName) => throw new NotSupportedException("no Java VM");
        public T Get<T>(string fieldName) => throw new NotSupportedException("no Java VM");
        public IntPtr GetRawObject() => throw new NotSupportedException("no Java VM");
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
