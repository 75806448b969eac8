/*
 * Replaces the MeshFilter's mesh with a received Mesh; null is passed through unchecked.
 */
using UnityEngine;

namespace TaldeVik.Customization
{
	[RequireComponent (typeof(MeshFilter))]
	public class MeshFilterEntity : MonoEntity, IReceiver<Mesh>
	{
		public void Receive (Mesh item)
		{
			SetMesh (item);
		}
		
		private void SetMesh (Mesh mesh)
		{
			GetComponent<MeshFilter> ().mesh = mesh;
		}
	
			
	}
}
