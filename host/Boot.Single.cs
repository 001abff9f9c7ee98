using UnityEngine;

namespace Host
{
	/// <summary>
	/// The single-player modes' part of the main scene beside the career's rig: the boosters' effects that need more than
	/// their class, the first-time tutorial match, blitz, the free-kick mini game and the goal's replay.
	/// </summary>
	public static partial class Boot
	{
		static partial void AddSingle(SceneWiring.Scene scene)
		{
			MultiBallExtras(Part<PowerupManager>(scene).powerupPrefabs[(int)PowerupType.MultiBall].GetComponent<MultiBall>());
		}

		/// <summary>The multi-ball's two extra balls, which ride small on either side of the ball until the kick, and its
		/// effect.</summary>
		static void MultiBallExtras(MultiBall multi)
		{
			multi.vfxObject = Node("Vfx", multi.transform, Vector3.zero).gameObject;
			multi.ballATarget = Node("BallATarget", multi.transform, new Vector3(-0.4f, 0f, 0f));
			multi.ballBTarget = Node("BallBTarget", multi.transform, new Vector3(0.4f, 0f, 0f));
			multi.extraBallA = ExtraBall("ExtraBallA", multi.transform);
			multi.extraBallB = ExtraBall("ExtraBallB", multi.transform);
		}

		static CollisionAnnouncer ExtraBall(string name, Transform parent)
		{
			GameObject ball = Node(name, parent, Vector3.zero).gameObject;
			ball.AddComponent<SphereCollider>().radius = 0.11f;
			ball.AddComponent<Rigidbody>().isKinematic = true;
			ball.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
			return ball.AddComponent<CollisionAnnouncer>();
		}
	}
}
