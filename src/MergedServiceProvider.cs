/*
 * Keeps a registry of service objects keyed by the type argument used to bind them, calling Awake
 * on bind and holding back Start until StartServices runs. Services bound after that boot start at
 * once. HasService and GetService look up by the same type argument. UnBind calls Destroy and
 * drops any start still owed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Framework.Services;

public static class MergedServiceProvider
{
    /// <summary>
    /// Types bound before boot whose Start is still owed; StartServices empties it.
    /// </summary>
    private static readonly List<Type> _uninitializedServices = new List<Type>();
    private static readonly Dictionary<Type, Provider> _serviceDict = new Dictionary<Type, Provider>();

    public static bool isBooted { get; private set; }

  
    public static void Bind<T>(Provider service)
    {
        Type serviceType = typeof(T);

        // One service per type: a second Bind<T> for the same T throws before Awake runs on the
        // new object.
        if (_serviceDict.ContainsKey(serviceType)) throw new Exception("Service already loaded for: " + serviceType);
        _serviceDict.Add(serviceType, service);
        service.Awake();

        if (isBooted) service.Start();
        else _uninitializedServices.Add(serviceType);
    }


    public static void UnBind<T>()
    {
        Type serviceType = typeof (T);

        if (!_serviceDict.ContainsKey(serviceType)) throw new Exception("Service(" + serviceType + ") not present");
        _serviceDict[serviceType].Destroy();
        _serviceDict.Remove(serviceType);
        // Removing the pending entry keeps StartServices from looking up a type that is no longer
        // in the dictionary.
        if (_uninitializedServices.Contains(serviceType)) _uninitializedServices.Remove(serviceType);
    }

    
    public static void StartServices()
    {
        // Runs once; later calls do nothing until Destroy resets the flag.
        if (isBooted) return;

        foreach (Type serviceType in _uninitializedServices)
        {
            _serviceDict[serviceType].Start();
        }

        _uninitializedServices.Clear();
        isBooted = true;
    }


    public static bool HasService<T>()
    {
        Type serviceType = typeof(T);

        if (_serviceDict.ContainsKey(serviceType)) return true;
        
        return false;
    }
    
    public static T GetService<T>()
    {
        Type serviceType = typeof (T);

        // The stored Provider is cast to T, so T must be its type or one it derives from or
        // implements, or the cast throws; an unbound type gives default(T), which is null for
        // classes.
        if (_serviceDict.ContainsKey(serviceType)) return (T)(object)_serviceDict[serviceType];
        else return default(T);
    }


    public static void Destroy()
    {
        isBooted = false;
    }
}
