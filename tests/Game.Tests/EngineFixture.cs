using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// Every test starts from a clean engine (no objects, time 0) and a new player with its own empty save folder.
	public abstract class EngineFixture : IDisposable
	{
		protected readonly string SaveFolder;

		protected EngineFixture()
		{
			SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(SaveFolder);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", SaveFolder);
			EngineLoop.LogToConsole = false;
			EngineLoop.Reset();
			Progress.Load();
		}

		public void Dispose()
		{
			EngineLoop.Reset();
			try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
		}
	}
}
