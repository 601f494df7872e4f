using System;
using System.IO;
using UnityEngine;
using Xunit;

// The tests share one static world (the engine stand-in's): they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests: a clean world, with PlayerPrefs and saved files in a folder of its own.
    /// </summary>
    public abstract class TestWorld : IDisposable
    {
        protected TestWorld()
        {
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
            if (Directory.Exists(Application.persistentDataPath))
            {
                Directory.Delete(Application.persistentDataPath, true);
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            EngineHost.Reset();
        }

        /// <summary>Run when the test ends: takes off the handlers it added to static events.</summary>
        protected Action Ended = () => { };

        public virtual void Dispose()
        {
            Ended();
            EngineHost.Reset();
        }
    }
}
