using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads a scene as the example builds it and plays it with typed commands.
static class Play
{
    /// <summary>
    /// Runs 0.1 s of frames after loading scene 1, so the scene has been updated before the test
    /// reads anything.
    /// </summary>
    public static S_GeneralControl Game(bool voidmites = false)
    {
        Host.Start(1);
        Host.Frames(0.1f);
        // the spawner stops: no voidmite gets in the way of a job that is not theirs
        if (!voidmites) Find<S_EnemySpawner>("EnemySpawner").StopAllCoroutines();
        return S_GeneralControl.instance;
    }

    public static string Run(params string[] commands)
    {
        // Only the last command's state is returned. With no commands it stays null.
        string state = null;
        foreach (string command in commands) state = Host.Run(command);
        return state;
    }
    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
}
