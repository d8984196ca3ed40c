/*
 * Contract for a prioritised unit of work that runs as an enumerator and exposes a return value
 * and a settable callback.
 */
using System.Collections;
using Assets.Scripts.Framework.Services;

public interface IAction
{

    int priority { get; }
    object returnValue { get; }
    System.Action callback { get; set; }

    IEnumerator Execute();
}
