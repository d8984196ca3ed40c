using System;
using Assets.Scripts.Framework.Services;


namespace Assets.Scripts.Framework.Services.ABTesting
{
	/// <summary>
	/// Handlers receive the GABTest itself, not the Nullable wrapper.
	/// </summary>
	public delegate void TestEntryHandler(GABTest test);
	
	/// <summary>
	/// activeTest is Nullable&lt;GABTest&gt;, so reading Value while empty throws
	/// InvalidOperationException. Check hasActiveTest or HasValue first.
	/// </summary>
	public interface ABTesting : Provider
	{
		/// <summary>
		/// Occurs when this device enters a test. Test could have been entered
        /// previously.
		/// </summary>
		event TestEntryHandler OnEnterTest;
		
		/// <summary>
		/// Can this instance request a test?
		/// </summary>
		/// <returns><c>true</c>, if request test can be called, <c>false</c> otherwise.</returns>
		bool CanRequestTest();
		
		/// <summary>
		/// Requests the test.
		/// </summary>
		/// <param name="completionCallback">Completion callback.</param>
		void RequestTest(Action completionCallback);
		
		/// <summary>
		/// Gets the active test if in one.
		/// </summary>
		/// <value>The test.</value>
		Nullable<GABTest> activeTest { get; }
		
		/// <summary>
		/// Gets a value indicating whether this instannce has an active test.
		/// </summary>
		/// <value><c>true</c> if has active test; otherwise, <c>false</c>.</value>
		bool hasActiveTest { get; }
	}
}
