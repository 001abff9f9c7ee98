// Stand-in for small Unity engine enums used by the components: Space, CameraClearFlags,
// RenderTextureFormat, AvatarIKGoal, LightmapsMode, ForceMode (values as in Unity).
namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		Shadowmap = 3,
		RGB565 = 4,
		ARGB4444 = 5,
		ARGB1555 = 6,
		Default = 7,
		ARGBFloat = 11,
		RHalf = 15
	}

	public enum AvatarIKGoal
	{
		LeftFoot = 0,
		RightFoot = 1,
		LeftHand = 2,
		RightHand = 3
	}

	public enum LightmapsMode
	{
		NonDirectional = 0,
		CombinedDirectional = 1
	}

	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5,
		Impulse = 1,
		VelocityChange = 2
	}
}
