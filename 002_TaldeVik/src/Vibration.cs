using UnityEngine;

public class Vibration : Singleton<Vibration> 
{
	/// <summary>Vibration lengths in milliseconds, passed to Vibrate as ints.</summary>
	public enum VibrateIntensity
	{
		MEDIUM = 40,
		HIGH = 80
	}

	AndroidJavaObject javaObj;

	/// <summary>
	/// The Java object is created on first use and then reused by later calls.
	/// </summary>
	private AndroidJavaObject GetJavaObject()
	{
		if (javaObj == null){
			javaObj = new AndroidJavaObject("com.taldevik.CustomVibrator");
		}
		return javaObj;
	}	

	/// <summary>
	/// Duration is in milliseconds and is passed unchanged to the Java Vibrate method.
	/// </summary>
	public void Vibrate(int ms)
	{
		GetJavaObject().Call("Vibrate",ms);
	}
}
