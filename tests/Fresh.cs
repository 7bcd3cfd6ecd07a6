using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A new process for each test, as far as the game can tell: every static field of the game, the
/// stand-ins and the host goes back to its start value, then the host sets up a data folder.
/// </summary>
public static class Fresh
{
    private static List<(FieldInfo field, object value)> _start;

    public static string NewFolder() => Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>A fresh game on a data folder (a new one unless given), started through the Loading scene.</summary>
    public static string Game(string folder = null, bool start = true)
    {
        Reset();
        folder ??= NewFolder();
        Debug.Quiet = true;
        Host.Setup(folder);
        if (start) Host.Start();
        return folder;
    }

    /// <summary>The player quits, then starts the game again on the same data folder.</summary>
    public static void Restart()
    {
        Engine.Quit();
        Game(Engine.DataPath);
    }

    public static bool Shown(string name) => Find<Transform>(name).gameObject.activeInHierarchy;

    public static void Reset()
    {
        var assemblies = new[] { typeof(CarController).Assembly, typeof(Engine).Assembly, typeof(Host).Assembly };
        if (_start == null)
        {
            _start = new List<(FieldInfo, object)>();
            foreach (var type in assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral) _start.Add((f, f.GetValue(null)));
            }
            return;
        }
        foreach (var root in Engine.Roots.ToArray())
            UnityEngine.Object.DestroyImmediate(root);
        foreach (var (field, value) in _start)
        {
            if (!field.IsInitOnly) field.SetValue(null, value);
            var current = field.GetValue(null);
            if (current != null && !(current is Array) && current.GetType().GetMethod("Clear", Type.EmptyTypes) is MethodInfo clear
                && current is IEnumerable)
                clear.Invoke(current, null);
        }
    }

    /// <summary>One frame after a touch, as the host does.</summary>
    public static void Click(string button) => Assert.Equal("", Host.Play("click " + button));

    public static void Set(string control, string value) => Assert.Equal("", Host.Play("set " + control + " " + value));

    public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    public static T Find<T>(string name = null) where T : Component => Engine.Roots.ToArray()
        .SelectMany(r => r.GetComponentsInChildren<T>(true)).FirstOrDefault(c => name == null || c.gameObject.name == name);
}

public static class Play
{
    /// <summary>A fresh player who took the free first car and is in the Garage with it.</summary>
    public static CarController GarageWithFirstCar()
    {
        Fresh.Game();
        Fresh.Click("Buy");
        Fresh.Click("Confirm");
        Engine.Wait(3);
        Assert.Equal("Garage", Fresh.Scene);
        return GarageController.CurrentCar;
    }

    /// <summary>The same player, gone from the Garage to the Tuning scene, where the panels are.</summary>
    public static CarController TuningWithFirstCar()
    {
        GarageWithFirstCar();
        Fresh.Click("Tuning");
        Engine.Wait(1);
        Assert.Equal("Tuning", Fresh.Scene);
        return GarageController.CurrentCar;
    }
}
