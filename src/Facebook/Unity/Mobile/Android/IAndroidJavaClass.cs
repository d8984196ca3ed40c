namespace Facebook.Unity.Mobile.Android
{
    /// <summary>
    /// Android java class.  The real type its abstracting is  AndroidJavaClass in Unity - but it is virtualized so that it can be understood
    /// by non-Unity types.
    /// </summary>
    internal interface IAndroidJavaClass
    {
        /// <summary>
        /// Calls the static method on the class.
        /// </summary>
        /// <param name='methodName'>
        /// Method name.
        /// </param>
        /// <typeparam name='T'>
        /// The 1st type parameter.
        /// </typeparam>
        T CallStatic<T>(string methodName);
        
        /// <summary>
        /// Calls the static method.
        /// </summary>
        /// <param name='methodName'>
        /// Method name.
        /// </param>
        /// <param name='args'>
        /// Arguments.
        /// </param>
        void CallStatic(string methodName, params object[] args);
        
    }
}
