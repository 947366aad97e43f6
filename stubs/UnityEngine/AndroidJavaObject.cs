// Stand-in for UnityEngine.AndroidJavaObject (Unity engine): there is no Android here, so calls do nothing.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return default(FieldType);
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		public void Dispose()
		{
		}
	}
}
