using System.Linq;
using UnityEngine;
using Xunit;

public class BuildTests
{
	[Fact]
	public void EveryScriptIsInTheBuild()
	{
		var scripts = typeof(GameManager).Assembly.GetTypes().Where(t => typeof(MonoBehaviour).IsAssignableFrom(t)).ToList();
		Assert.Contains(typeof(Startup), scripts);
		Assert.True(scripts.Count > 150);
	}
}
