/*
 * Stores encoded image bytes with optional sprite sheet metadata, and turns them back into a
 * Texture2D, its sprites, or a cropped copy of one sheet region. NewTexture2D decodes data with
 * LoadImage. The texture it returns is what GetAllSprite and GetMetaDataTexture take as input.
 */
namespace S.Serialize
{
	using UnityEngine;
	using System.Collections.Generic;
	public class SerializeTextureInfo:SerializeBase
	{
		public byte[] data=null;
		public bool sprite=false;
		public float spritePixelsPerUnit;
		public List<SpriteMetaData> spritesheet=new List<SpriteMetaData>();
		public SerializeTextureInfo(Texture2D texture)
		{
			if(texture==null)
			{
				return ;
			}

		}
		public SerializeTextureInfo()
		{

		}
		public SerializeTextureInfo(byte[] bytes):base(bytes)
		{
			
		}
		public Texture2D NewTexture2D()
		{
			if(data==null||data.Length==0)
			{
				return null;
			}			
			// LoadImage resizes the texture to the decoded image, so the starting 0 by 0 size does
			// not limit it.
			Texture2D texture=new Texture2D(0,0);
			texture.LoadImage(data);
			return texture;
		}
		public List<Sprite> GetAllSprite(Texture2D texture)
		{
			List<Sprite> aryRes=new List<Sprite>();
			// Returns null, not an empty list, when no image bytes are stored; with bytes but no
			// metadata, it returns an empty list.
			if(data==null||data.Length==0)
			{
				return null;
			}
			if(spritesheet.Count>0)
			{
				foreach(SpriteMetaData metaData in spritesheet)
				{
					Sprite spre=Sprite.Create(texture, metaData.rect, metaData.pivot, spritePixelsPerUnit,0, SpriteMeshType.Tight,metaData.border);
					spre.name=metaData.name;
					aryRes.Add(spre);
				}
			}
			return aryRes;		
		}
		public Texture2D GetMetaDataTexture(Texture2D texture,SpriteMetaData metaData)
		{
			Texture2D newTexture=new Texture2D((int)metaData.rect.width,(int)metaData.rect.height);
			// If the rect runs past the source, it returns the new texture without copying pixels.
			// Example: x 48 with width 32 on a 64-wide texture gives 80 > 64.
			if((int)metaData.rect.width+(int)metaData.rect.x>texture.width||(int)metaData.rect.y+(int)metaData.rect.height>texture.height)
			{
				return newTexture;
			}
			newTexture.SetPixels(texture.GetPixels((int)metaData.rect.x,(int)metaData.rect.y,(int)metaData.rect.width,(int)metaData.rect.height));
			newTexture.Apply();
			return newTexture;
		}
	}
}
