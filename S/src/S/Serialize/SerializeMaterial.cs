/*
 * Captures a material's shader name, render queue, name and a fixed set of texture, color and
 * float properties into lists of small structs, and builds a new Material from them. The
 * constructor probes each known property name and keeps only those the shader declares.
 * NewMaterial resolves the shader by name through SerializeHelp, then replays every stored
 * texture, color and float onto the new material.
 */
namespace S.Serialize
{
	using UnityEngine;
	using System.Collections.Generic;
	/// <summary>
	/// Records one texture slot, with its offset and scale, under its shader property name.
	/// </summary>
	public struct SerializeMaterialTextrueStruct
	{
		public Texture texture;
		public Vector2 offset;
		public Vector2 sacle;
		public string property;
		public SerializeMaterialTextrueStruct(Material material,string property)
		{
			this.property=property;
			texture=material.GetTexture(property);
			offset=material.GetTextureOffset(property);
			sacle=material.GetTextureScale(property);
		}
	}
	public struct SerializeMaterialColorStruct
	{
		public Color color;
		public string property;
		public SerializeMaterialColorStruct(Material material,string property)
		{
			this.property=property;
			color=material.GetColor(property);
		}
	}
	public struct SerializeMaterialFloatStruct
	{
		public float value;
		public string property;
		public SerializeMaterialFloatStruct(Material material,string property)
		{
			this.property=property;
			value=material.GetFloat(property);
		}
	}	
	public class SerializeMaterialInfo:SerializeBase
	{
		public int renderQueue;
		/// <summary>
		/// Stored by name only, so NewMaterial must find a shader with exactly this name to
		/// reproduce the look.
		/// </summary>
		public string shader;
		public string name;
		public List<SerializeMaterialTextrueStruct> texList=new List<SerializeMaterialTextrueStruct>();
		public List<SerializeMaterialColorStruct> colorList=new List<SerializeMaterialColorStruct>();
		public List<SerializeMaterialFloatStruct> floatList=new List<SerializeMaterialFloatStruct>();
		public SerializeMaterialInfo()
		{
			

		}		
		public SerializeMaterialInfo(Material material)
		{
			shader=material.shader.name;
			name=material.name;
			AddPropertyTex(material,"_MainTex");
			AddPropertyTex(material,"_Mask");
			AddPropertyColor(material,"_Color");
			AddPropertyColor(material,"_TintColor");
			AddPropertyColor(material,"_EmisColor");
			AddPropertyColor(material,"_Tint");
			AddPropertyFloat(material,"_Exposure");
			AddPropertyFloat(material,"_InvFade");
			AddPropertyFloat(material,"_Rotation");
			AddPropertyFloat(material,"_Light");
			AddPropertyFloat(material,"_Gray");
			AddPropertyFloat(material,"_Alpha");
			AddPropertyFloat(material,"_Light");
			AddPropertyFloat(material,"_Fog");
			AddPropertyFloat(material,"_Uvx");
			AddPropertyFloat(material,"_Uvy");
			AddPropertyTex(material,"_FrontTex");
			AddPropertyTex(material,"_BackTex");
			AddPropertyTex(material,"_LeftTex");
			AddPropertyTex(material,"_RightTex");
			AddPropertyTex(material,"_UpTex");
			AddPropertyTex(material,"_DownTex");

			renderQueue=material.renderQueue;
		}
		public SerializeMaterialInfo(byte[] bytes):base(bytes)
		{

		}
		/// <summary>
		/// Skips properties the shader lacks, and also textures that are null or not a Texture2D,
		/// such as a cubemap or a render texture.
		/// </summary>
		void AddPropertyTex(Material material,string texKey)
		{
			if(material.HasProperty(texKey))
			{
				Texture2D texture=material.GetTexture(texKey) as Texture2D;
				if(texture!=null)
				{
					texList.Add(new SerializeMaterialTextrueStruct(material,texKey));
				}
			}	
		}
		/// <summary>
		/// Colors and floats are kept whenever the shader declares the name, whatever their value.
		/// </summary>
		void AddPropertyColor(Material material,string key)
		{
			if(material.HasProperty(key))
			{
				colorList.Add(new SerializeMaterialColorStruct(material,key));
			}
		}
		void AddPropertyFloat(Material material,string key)
		{
			if(material.HasProperty(key))
			{
				floatList.Add(new SerializeMaterialFloatStruct(material,key));
			}
		}
		public Material NewMaterial()
		{
			// If the named shader cannot be resolved, the name is logged and the material falls
			// back to the Particles/Additive shader.
			Shader s=SerializeHelp.GetResObject(shader,typeof(Shader).FullName) as Shader;
			if(s==null)
			{
				Debug.Log("找不到Shader："+shader);
				s=SerializeHelp.GetResObject("Particles/Additive",typeof(Shader).FullName) as Shader;
			}	
			Material material=new Material(s);
			material.SetPass(0);
			// The render queue is set after construction so that it overrides the shader's default
			// queue.
			material.renderQueue=renderQueue;
			material.name=name;
			for(int i=0;i<texList.Count;i++)
			{
				var tex=texList[i];
				material.SetTexture(tex.property,tex.texture);
				material.SetTextureOffset(tex.property,tex.offset);
				material.SetTextureScale(tex.property,tex.sacle);
			}
			for(int i=0;i<colorList.Count;i++)
			{
				var color=colorList[i];
				material.SetColor(color.property,color.color);

			}
			for(int i=0;i<floatList.Count;i++)
			{
				var floatValue=floatList[i];
				material.SetFloat(floatValue.property,floatValue.value);
			}	
			return material;
		}	
	}

}
