/*
 * Carries a Java-side stack trace inside a managed exception, so the Java trace text is reported
 * ahead of the C# trace whenever StackTrace is read.
 */
using System;

namespace UnityAndroidNative
{
	/// <summary>
	/// Internal native android exception
	/// </summary>
	public sealed class AndroidJavaException : System.Exception
	{

		readonly string mJavaStackTrace;

		/// <summary>
		/// Initializes a new instance of the <see cref="UnityAndroidNative.AndroidJavaException"/> class.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="javaStackTrace">Java stack trace.</param>
		public AndroidJavaException( string message, string javaStackTrace) : base(message)
		{
			mJavaStackTrace = javaStackTrace;
		}

		/// <summary>
		/// Gets the full Java Android error string, that contains an exception and stack trace
		/// </summary>
		/// <value>The stack trace.</value>
		public override string StackTrace
		{
			get
			{
				// A null Java trace concatenates as empty, leaving just the managed trace.
				return mJavaStackTrace + base.StackTrace;
			}
		}
	}
}
