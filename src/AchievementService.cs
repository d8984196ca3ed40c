/*
 * Service contract that lists all achievements, split into completed and incomplete sets, and
 * changes progress per enum key either by adding to it or by setting it.
 */
using System;
using Assets.Scripts.Framework.Services;
using UnityEngine;

public interface AchievementService : Provider {

    Achievement[] achievements { get; }
    Achievement[] completedAchievements { get; }
    Achievement[] incompleteAchievements { get; }

    void AddProgress(Enum type, int value);

    void SetProgress(Enum type, int value);
}
