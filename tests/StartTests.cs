using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The program's start, as the host example runs it.</summary>
public class StartTests
{
	static StartTests()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId));
	}

	[Fact]
	public void BootStartsTheSession()
	{
		EngineLoop.Reset();
		HostProgram.Start();
		EngineLoop.Frames(3);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(ComponentsSingleton)));
	}
}
