/*
 * Binds one animated property path under a root object to the scene object it drives, and sets or
 * reads that value at runtime. The constructor resolves the child transform, picks a ValueType
 * from the component type and property name, and stores the target in bind. SetValue and GetValue
 * then switch on that ValueType to apply a curve value or read the current one. The binding is
 * fixed at construction.
 */
namespace S.Serialize
{
	using UnityEngine;
	using System.Reflection;
	
	public class SerializeRealTimeAnimationCurveBind
	{		
		/// <summary>
		/// The SR kinds act on a SpriteRenderer's color or flip, the size delta and anchored
		/// position kinds act on a RectTransform, and Other acts on a member found by reflection.
		/// </summary>
		public enum ValueType{
			Transform,
			GameObjectActive,
			Sprite,
			RDEnabled,
			BHEnabled,
			Enabled,
			SRFlipX,
			SRFlipY,
			SRColorA,
			SRColorR,
			SRColorG,
			SRColorB,
			SizeDeltaX,
			SizeDeltaY,
			AnchoredPositionX,
			AnchoredPositionY,
			Other
		}
		Object bind;
		bool transfromState=false;
		TransformType trsType;
		public Transform transform{get;private set;}
		public ValueType valueType{get;private set;}
		public SerializeRealTimeAnimationCurveBind(GameObject root,System.Type type,string path,string property)
		{	
			// Find takes a slash-separated path relative to root. If nothing matches, bind stays
			// null and valueType keeps its default, Transform, which is the first enum value.
			transform=root.transform.Find(path);
			if(transform!=null)
			{
				if(type!=null)
				{
					if(type==typeof(GameObject)&&property=="m_IsActive")
					{
						bind=transform.gameObject;
						valueType=ValueType.GameObjectActive;
					
					}else if(property=="m_Enabled")
					{
						bind=transform.GetComponent(type);
						if(SerializeHelp.HasRootType(type,typeof(Behaviour)))
						{
							valueType=ValueType.BHEnabled;
						}else if(SerializeHelp.HasRootType(type,typeof(Renderer)))
						{
							valueType=ValueType.RDEnabled;
						}else
						{
							valueType=ValueType.Enabled;
						}
						
					}else 
					{
			   			// Property names are matched exactly, including the channel suffix, so
			   			// m_Color.a selects only the alpha channel.
			   			bind=transform.GetComponent(type);	
				
					    if(property=="m_FlipX")
						{
						    valueType=ValueType.SRFlipX;						
						}else if(property=="m_FlipY")
						{
						    valueType=ValueType.SRFlipY;
						}else if(property=="m_Color.a")		
						{
						   valueType=ValueType.SRColorA;	
						}else if(property=="m_Color.r")		
						{
						   valueType=ValueType.SRColorR;
						}else if(property=="m_Color.g")
						{
						   valueType=ValueType.SRColorG;
						}else if(property=="m_Color.b")
						{
						    valueType=ValueType.SRColorB;
						}else if(property=="m_Sprite")
						{
						    valueType=ValueType.Sprite;
						}else if(property=="m_SizeDelta.x")
						{
						    valueType=ValueType.SizeDeltaX;
						}else if(property=="m_SizeDelta.y")
						{
						    valueType=ValueType.SizeDeltaY;
						}else if(property=="m_AnchoredPosition.x")
						{
						    valueType=ValueType.AnchoredPositionX;
						}else if(property=="m_AnchoredPosition.y")
						{
						    valueType=ValueType.AnchoredPositionY;
						}
						else
						{
							// Unrecognised names fall back to reflection on the component's
							// runtime type; property and field stay null when no member has that
							// name.
							bind=transform.GetComponent(type);
							if(bind!=null)
							{
								this.property=bind.GetType().GetProperty(property,DllCallBase.fieldBindingFlags);
								this.field=bind.GetType().GetField(property,DllCallBase.fieldBindingFlags);


							}		

						valueType=ValueType.Other;
						}
		
					}
					

					
				}else
				{
					
					this.valueType=ValueType.Transform;
				}
				
			}

		}
		/// <summary>
		/// Combines instance, static, public and non-public lookups.
		/// </summary>
		public static BindingFlags bindingFlags{
			get{
				return BindingFlags.Instance|BindingFlags.Static|BindingFlags.Public|BindingFlags.NonPublic;
			}
		}
		public System.Reflection.FieldInfo field{get;private set;}
		public System.Reflection.PropertyInfo property{get;private set;}
		public void SetValue(object obj)
		{
			if(valueType==ValueType.GameObjectActive)
			{
				GameObject go=bind as GameObject;
				if(go!=null)
				{
					// Curve values arrive boxed as float, and unboxing needs exactly a float, so a
					// boxed double or int throws InvalidCastException. Any nonzero value counts as
					// true, so 0.5 activates the object.
					float toF=(float)obj;
					go.SetActive(toF!=0);
				}
				
			}else if(valueType==ValueType.SRFlipX)
			{				
				SpriteRenderer spr=bind as SpriteRenderer;
				if(spr!=null)
				{
					float toF=(float)obj;
					spr.flipX=toF!=0;	   
				}
				
			}else if(valueType==ValueType.SRFlipY)
			{
				SpriteRenderer spr=bind as SpriteRenderer;
				if(spr!=null)
				{
					float toF=(float)obj;
					spr.flipY=toF!=0;	
				}
			
			}else if(valueType==ValueType.SRColorA||valueType==ValueType.SRColorR||valueType==ValueType.SRColorG||valueType==ValueType.SRColorB)
			{
				SpriteRenderer spr=bind as SpriteRenderer;
				if(spr!=null)
				{
					// Color is a struct, so the current color is copied, one channel is replaced
					// and the whole color is written back. For example, SRColorA with 0.25 keeps
					// r, g and b and sets alpha to 0.25.
					Color color=spr.color;
					if(valueType==ValueType.SRColorA)
					{
						color.a=(float)obj;
					}else if(valueType==ValueType.SRColorR)
					{
						color.r=(float)obj;
					}else if(valueType==ValueType.SRColorG)
					{
						color.g=(float)obj;
					}else if(valueType==ValueType.SRColorB)
					{
						color.b=(float)obj;
					}
					spr.color=color;		   
				}
			}else if(valueType==ValueType.Sprite)
			{
				SpriteRenderer spr=bind as SpriteRenderer;
				UnityEngine.UI.Image img=bind as UnityEngine.UI.Image;
				if(spr!=null)
				{
					spr.sprite=(Sprite)obj;
				}else if(img!=null)
				{
					img.sprite=(Sprite)obj;
				}
				
			}else if(valueType==ValueType.RDEnabled)
			{	
				Renderer rd=bind as Renderer;
				float toF=(float)obj;
				rd.enabled=toF!=0;
				
			}else if(valueType==ValueType.BHEnabled)
			{
				Behaviour beh=bind as Behaviour;
				float toF=(float)obj;
				beh.enabled=toF!=0;
			}else if(valueType==ValueType.Enabled)
			{
				// Neither Behaviour nor Renderer, such as a Collider: its enabled property is set by name.
				float toF=(float)obj;
				bind.GetType().GetProperty("enabled").SetValue(bind,toF!=0,null);
			}else if(valueType==ValueType.SizeDeltaX)
			{
				RectTransform rtr=bind as RectTransform;
				float toF=(float)obj;
				// Only one axis changes; the other is read back from the current sizeDelta so it
				// is kept.
				rtr.sizeDelta=new Vector2(toF,rtr.sizeDelta.y);
				
			}else if(valueType==ValueType.SizeDeltaY)
			{
				RectTransform rtr=bind as RectTransform;
				float toF=(float)obj;
				rtr.sizeDelta=new Vector2(rtr.sizeDelta.x,toF);	
			}else if(valueType==ValueType.AnchoredPositionX)
			{
				RectTransform rtr=bind as RectTransform;
				float toF=(float)obj;
				rtr.anchoredPosition=new Vector2(toF,rtr.anchoredPosition.y);
			}else if(valueType==ValueType.AnchoredPositionY)
			{
				RectTransform rtr=bind as RectTransform;
				float toF=(float)obj;
				rtr.anchoredPosition=new Vector2(rtr.anchoredPosition.x,toF);
			}else if(valueType==ValueType.Other&&bind!=null&&field!=null)
			{
				float floatValue=(float)obj;
				// Bool members treat nonzero as true; any other member receives the float itself, so
				// the member's type must accept a float.
				if(field.FieldType==typeof(bool))
				{
					field.SetValue(bind,floatValue!=0);
				}else
				{
					field.SetValue(bind,floatValue);
				}
			}else if(valueType==ValueType.Other&&bind!=null&&property!=null)
			{
				float floatValue=(float)obj;
				if(property.PropertyType==typeof(bool))
				{
					property.SetValue(bind,floatValue!=0,null);
				}else
				{
					property.SetValue(bind,floatValue,null);
				}
			}
		}
		/// <summary>
		/// Returns a bool for the active and flip kinds, the raw field or property value for Other, and null
		/// for every other kind or when the target is missing.
		/// </summary>
		public object GetValue()
		{
			if(valueType==ValueType.GameObjectActive)
			{
				GameObject go=bind as GameObject;
				if(go!=null)
				{
					return go.activeSelf;
				}
				
			}else if(valueType==ValueType.SRFlipX)
			{				
				SpriteRenderer spr=bind as SpriteRenderer;
				if(spr!=null)
				{
					return spr.flipX;	   
				}
				
			}else if(valueType==ValueType.SRFlipY)
			{
				SpriteRenderer spr=bind as SpriteRenderer;
				if(spr!=null)
				{
					return spr.flipY;	   
				}
			}else if(valueType==ValueType.Other&&bind!=null&&field!=null)
			{
				return field.GetValue(bind);
			}else if(valueType==ValueType.Other&&bind!=null&&property!=null)
			{
				return property.GetValue(bind,null);
			}
			return null;
		}
	}
}
