using UnityEngine;
using Xunit;

/// <summary>The program's start, as the host example runs it.</summary>
public class StartTests
{
	[Fact]
	public void BootStartsTheSession()
	{
		TestWorld.Start(3);
		Assert.NotNull(Object.FindObjectOfType(typeof(ComponentsSingleton)));
	}
}
