namespace Facebook.Unity.Mobile.Android
{
	/// <summary>
	/// Interface for calling static methods by name, with or without arguments.
	/// </summary>
	internal interface IAndroidJavaClass
	{
		T CallStatic<T> (string methodName);
		void CallStatic (string methodName, params object[] args);
	}
}
