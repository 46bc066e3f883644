// Plain stand-ins for Unity's services and the Android bridge: Analytics logs each event; Advertisement is always
// ready and a shown ad plays nothing and reports Finished to its callback on a later frame; the Android bridge
// stands for a device with no other apps installed, so a package lookup finds nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string data = eventData == null ? "" : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
			Debug.Log("Analytics event " + customEventName + " {" + data + "}");
		}

		public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			Debug.Log("Analytics transaction " + productId + " " + amount + " " + currency);
		}
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		/// <summary>
		/// Unity's IsReady is false while no ad has loaded; here it never is.
		/// </summary>
		public static bool IsReady(string placementId) { return true; }

		public static void Show(string placementId, ShowOptions options)
		{
			Debug.Log("Advertisement.Show " + placementId);
			Engine.RunNextFrame(() =>
			{
				if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
			});
		}
	}
}

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public void Dispose() { }

		/// <summary>
		/// Gives a new object or default(T), never the Java field's value.
		/// </summary>
		public T GetStatic<T>(string fieldName) { return New<T>(); }

		public T Call<T>(string methodName, params object[] args)
		{
			// No other app is installed: a launch intent is never found.
			if (methodName == "getLaunchIntentForPackage") return default(T);
			return New<T>();
		}

		static T New<T>()
		{
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
