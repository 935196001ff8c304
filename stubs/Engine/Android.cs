// Stand-in of Unity's Android bridge: off Android there is no Java side, so every use throws, as Unity's does.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		protected static Exception NoJava() => new Exception("AndroidJavaObject: the Java side is only on Android");
		protected AndroidJavaObject() { }
		public void Call(string method, params object[] args) => throw NoJava();
		public T Call<T>(string method, params object[] args) => throw NoJava();
		public void CallStatic(string method, params object[] args) => throw NoJava();
		public T CallStatic<T>(string method, params object[] args) => throw NoJava();
		public T GetStatic<T>(string field) => throw NoJava();
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) => throw NoJava();
	}
}
