// Stand-in for UnityEngine.Cloth and ClothSphereColliderPair (Unity engine): settings kept; no cloth is simulated.
namespace UnityEngine
{
	public struct ClothSphereColliderPair
	{
		public ClothSphereColliderPair(SphereCollider a)
		{
			first = a;
			second = null;
		}
		public ClothSphereColliderPair(SphereCollider a, SphereCollider b)
		{
			first = a;
			second = b;
		}

		public SphereCollider first { get; set; }
		public SphereCollider second { get; set; }
	}

	public class Cloth : Component
	{
		public bool enabled { get; set; } = true;
		public ClothSphereColliderPair[] sphereColliders { get; set; } = new ClothSphereColliderPair[0];
	}
}
