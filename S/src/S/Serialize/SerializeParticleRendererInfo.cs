/*
 * Copies the settings of a legacy ParticleRenderer into public fields and writes them back, so
 * that SerializeBase can turn them into bytes through reflection. To round-trip, build an instance
 * from a renderer, serialize it, rebuild it later from the byte list, then call ReadValue on a
 * target renderer.
 */
namespace S.Serialize
{
	using UnityEngine;
	using System.Collections.Generic;
	
	public class SerializeParticleRendererInfo:SerializeBase
	{
		public float cameraVelocityScale;
		public float lengthScale;
		public float maxParticleSize;
		public float maxPartileSize;
		public ParticleRenderMode particleRenderMode;
		public float uvAnimationCycles;
		public int uvAnimationXTile;
		public int uvAnimationYTile;
		public Rect[] uvTiles;
		public float velocityScale;
		/// <summary>
		/// SerializeBase.GetBytes writes only the registry path of the object for this field, not the
		/// material's contents.
		/// </summary>
		public Material sharedMaterial;
		public SerializeParticleRendererInfo()
		{

		}
		/// <summary>
		/// Fills the fields from bytes produced by SerializeBase.GetBytes.
		/// </summary>
		public SerializeParticleRendererInfo(List<byte> byteList):base(byteList)
		{

		}
		public SerializeParticleRendererInfo(ParticleRenderer render)
		{
			cameraVelocityScale=render.cameraVelocityScale;
			lengthScale=render.lengthScale;
			maxParticleSize=render.maxParticleSize;
			maxPartileSize=render.maxPartileSize;
			particleRenderMode=render.particleRenderMode;
			uvAnimationCycles=render.uvAnimationCycles;
			uvAnimationXTile=render.uvAnimationXTile;
			uvAnimationYTile=render.uvAnimationYTile;
			uvTiles=render.uvTiles;
			velocityScale=render.velocityScale;
			sharedMaterial=render.sharedMaterial;
		}
		/// <summary>
		/// Every stored value is written onto the renderer, so fields that were never filled
		/// overwrite the renderer's current values with defaults.
		/// </summary>
		public void ReadValue(ParticleRenderer render)
		{
			render.cameraVelocityScale=cameraVelocityScale;
			render.lengthScale=lengthScale;
			render.maxParticleSize=maxParticleSize;
			render.maxPartileSize=maxPartileSize;
			render.particleRenderMode=particleRenderMode;
			render.uvAnimationCycles=uvAnimationCycles;
			render.uvAnimationXTile=uvAnimationXTile;
			render.uvAnimationYTile=uvAnimationYTile;
			render.uvTiles=uvTiles;
			render.velocityScale=velocityScale;
			render.sharedMaterial=sharedMaterial;
		}
		

	}
}
