using UnityEngine;
using System;

namespace EVP
{
	[Serializable]
	public class GroundMaterial
	{
		public PhysicMaterial physicMaterial;
		//Visual effects of the ground material types
		public TireMarksRenderer marksRenderer;
		public TireParticleEmitter particleEmitter;
		//Surface type
		public SurfaceType surfaceType;
		//Grip settings multiplier of the ground material types
		public float grip = 1f;
		public float drag = 0.1f;

		public enum SurfaceType { Hard = 0, Soft = 1 }
	}

	public class GroundMaterialManager : MonoBehaviour
	{
		public GroundMaterial[] groundMaterials = new GroundMaterial[0];

		/// <summary>
		/// Matches by reference, and the first matching entry wins. Returns null when no entry uses
		/// this physic material.
		/// </summary>
		public GroundMaterial GetGroundMaterial(PhysicMaterial physicMaterial)
		{
			for(int i = 0, l = groundMaterials.Length; i < l; i++)
			{
				if(groundMaterials[i].physicMaterial == physicMaterial)
				{
					return groundMaterials[i];
				}
			}

			return null;
		}
	}
}
