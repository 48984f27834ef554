// Empty declarations for namespaces that src/ names in a using line but takes nothing from.
// A namespace exists only with a type in it, so each holds one internal empty placeholder class.

// Stand-in for DG.Tweening (the DOTween asset).
namespace DG.Tweening
{
	internal class Placeholder
	{
	}
}

// Stand-in for ShareLib (a native sharing plug-in).
namespace ShareLib
{
	internal class Placeholder
	{
	}
}

// Stand-in for GameFramework.Event (an event framework asset).
namespace GameFramework.Event
{
	internal class Placeholder
	{
	}
}

// Stand-in for CielaSpike (the Thread Ninja asset).
namespace CielaSpike
{
	internal class Placeholder
	{
	}
}
