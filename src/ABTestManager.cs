/*
 * Keeps one A/B test group per player: Awake reloads a group stored in the service locator's DB,
 * or else draws a random group and stores it. The group then stays readable through myGroup.
 */
using System;
using UnityEngine;
using Assets.Scripts.Framework.Services;

public class ABTestManager : Provider
{
    private const string AB_TEST_GROUP = "ab_test_group";

    public enum Group{ A, B }

    public Group? myGroup { get; private set; }

    public void AssignToGroup()
    {
        myGroup = GetRandomGroup();
        ServiceLocator.GetDB().SetInt(AB_TEST_GROUP, (int)myGroup, true);
    }

    public bool IsAssignedToGroup()
    {
        return myGroup != null;
    }

    private Group GetRandomGroup()
    {
       // Only draws above 50 give A, so exactly 50 yields B.
       return  UnityEngine.Random.Range(0f, 100f) > 50 ? Group.A : Group.B;
    }

    public void Awake(){
        if (!ServiceLocator.GetDB().HasKey(AB_TEST_GROUP))
        {
            AssignToGroup();
        }
        else
        {
            // The stored int is cast back to the enum, and the fallback 0 becomes A.
            myGroup = (Group)ServiceLocator.GetDB().GetInt(AB_TEST_GROUP, 0);
        }
    }

    public void Start(){
    }

    public void Destroy(){
    }
}
