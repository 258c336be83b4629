/*
 * Turns the public fields of any subclass into bytes or strings by reflection, and reads them back
 * in the same field order. Serialize and SerializeField walk GetFields and write plain values
 * through SerializeHelp.SerializeObject. Lists are written as concatenated element bytes framed by
 * SerializeListBytes with a TypeCode, and UnityEngine.Object references as names only; LoadField
 * reverses this between DeserializeStart and DeserializeEnd. GetFieldValue and LoadFieldValue do
 * the same with one string per field. Both directions rely on the order GetFields returns, so
 * adding, removing or reordering public fields in a subclass changes the format.
 */
namespace S.Serialize
{
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections;
	using System.Collections.Generic;
	using System.Reflection;
	public class SerializeBase
	{
		public SerializeBase()
		{
		}
		/// <summary>
		/// Field initializers of the subclass run before this base constructor. As a result, list
		/// fields such as ids already exist when LoadField appends to them.
		/// </summary>
		public SerializeBase(List<byte> byteList)
		{		
			LoadField(byteList);
		}
		/// <summary>
		/// Copies the array into a list so that both overloads share LoadField.
		/// </summary>
		public SerializeBase(byte[] bytes)
		{
			
			List<byte> lb=new List<byte>(bytes);
			LoadField(lb);
		}

		/// <summary>
		/// Deserializes one value of the given type and returns its ToString form.
		/// </summary>
		public string GetValue(System.Type type,List<byte> byteList)
		{
			object value=SerializeHelp.DeserializeObject(byteList,type);

			if(value is float){
				return value.ToString();
			}else
			{
				return value.ToString() ;
			}
		}
		public void LoadField(List<byte> byteList)
		{
			// No offset is passed to the per-field reads, so they rely on SerializeHelp moving
			// through byteList between DeserializeStart and DeserializeEnd.
			SerializeHelp.DeserializeStart(byteList);
			foreach(FieldInfo fieldInfo in this.GetType().GetFields())	
			{	          
				// Only List<T> fields take this path; arrays and other generic types are read
				// whole by DeserializeObject below.
				if (fieldInfo.FieldType.IsGenericType&& fieldInfo.FieldType.GetGenericTypeDefinition() == typeof( List<> ))
				{		
					System.Type typeGeneric=fieldInfo.FieldType.GetGenericArguments()[0];
					List<byte> listByte=null;
					// Serialize framed this list with the TypeCode for its element type, so the
					// same TypeCode is used here to unwrap it.
					if(typeGeneric==typeof(float)||typeGeneric==typeof(int)||typeGeneric==typeof(byte))
					{
						if(typeGeneric==typeof(float))
						{
							listByte=new List<byte>(SerializeHelp.DeserializeListBytes(byteList,TypeCode.Single));
						}else if(typeGeneric==typeof(byte))
						{
							listByte=new List<byte>(SerializeHelp.DeserializeListBytes(byteList,TypeCode.Byte));
						}else if(typeGeneric==typeof(int))
						{
							listByte=new List<byte>(SerializeHelp.DeserializeListBytes(byteList,TypeCode.Int32));
						}
						
					}else if(SerializeHelp.IsRootType(typeGeneric,typeof(UnityEngine.Object)))
					{
					}
					else{
						listByte=new List<byte>(SerializeHelp.DeserializeListBytes(byteList,TypeCode.Object));
					}	
										
					// Items are appended to the list instance already in the field, so that
					// instance must be non-null, and any items it already holds are kept.
					System.Collections.IList iList=fieldInfo.GetValue(this) as System.Collections.IList;
					// The unwrapped bytes are cut into fixed chunks of GetLength(typeGeneric)
					// bytes. If that length were 4, 12 bytes would give chunks at offsets 0, 4 and
					// 8, which is three items.
					for(int i=0;i<listByte.Count;i+=SerializeHelp.GetLength(typeGeneric))
					{
						List<byte> childListByte=new List<byte>();
						for(int n=0;n<SerializeHelp.GetLength(typeGeneric);n++)
						{
							childListByte.Add(listByte[i+n]);		
						}
						object obj;
						if(SerializeHelp.IsRootType(typeGeneric,typeof(UnityEngine.Object)))
						{
							// Unity object items were written as names; the name is read off and
							// the item is dropped, so such lists come back without them.
							SerializeHelp.DeserializeObjectName(childListByte);
							obj=null;
						}else
						{
							obj=SerializeHelp.DeserializeObject(childListByte,typeGeneric); 
						}
						// Null results are skipped, so the loaded list can be shorter than the
						// written one.
						if(obj!=null)
						{
							iList.Add(obj); 
						}
					}
				
					

				}else
				{
					object value=SerializeHelp.DeserializeObject(byteList,fieldInfo.FieldType);
					// A null result leaves the field at its current value, such as a default set
					// by a field initializer.
					if(value!=null)
					{
						fieldInfo.SetValue(this,value);
					}
				}
			}	
			SerializeHelp.DeserializeEnd();	
		}
		/// <summary>
		/// String counterpart of LoadField: list[index] holds the value for the index-th field in
		/// GetFields order, and index advances once per field.
		/// </summary>
		public void LoadFieldValue(List<string> list)
		{
			int index=0;
			foreach(FieldInfo fieldInfo in this.GetType().GetFields())	
			{	   

				if (fieldInfo.FieldType.IsGenericType&& fieldInfo.FieldType.GetGenericTypeDefinition() == typeof( List<> ))
				{		
					System.Type typeGeneric=fieldInfo.FieldType.GetGenericArguments()[0];
					List<byte> listByte=null;
					if(typeGeneric==typeof(float)||typeGeneric==typeof(int)||typeGeneric==typeof(byte))
					{
						if(typeGeneric==typeof(float))
						{
							// List strings are turned back into bytes with StringToBytes and then
							// unwrapped like the byte path.
							listByte=new List<byte>(SerializeHelp.DeserializeListBytes(SerializeHelp.StringToBytes(list[index]),TypeCode.Single));
						}else if(typeGeneric==typeof(byte))
						{
							listByte=new List<byte>(SerializeHelp.DeserializeListBytes(SerializeHelp.StringToBytes(list[index]),TypeCode.Byte));
						}else if(typeGeneric==typeof(int))
						{
							listByte=new List<byte>(SerializeHelp.DeserializeListBytes(SerializeHelp.StringToBytes(list[index]),TypeCode.Int32));
						}
						
					}else if(SerializeHelp.IsRootType(typeGeneric,typeof(UnityEngine.Object)))
					{
					}
					else{
						listByte=new List<byte>(SerializeHelp.DeserializeListBytes(SerializeHelp.StringToBytes(list[index]),TypeCode.Object));
					}	
					
					System.Collections.IList iList=fieldInfo.GetValue(this) as System.Collections.IList;
					for(int i=0;i<listByte.Count;i+=SerializeHelp.GetLength(typeGeneric))
					{
						List<byte> childListByte=new List<byte>();
						for(int n=0;n<SerializeHelp.GetLength(typeGeneric);n++)
						{
							childListByte.Add(listByte[i+n]);		
						}

						object obj;
						if(SerializeHelp.IsRootType(typeGeneric,typeof(UnityEngine.Object)))
						{
							obj=null;
						}else
						{
							obj=SerializeHelp.DeserializeObject(childListByte,typeGeneric); 
						}
						if(obj!=null)
						{
							iList.Add(obj); 
						}
					}
					index++;
				}else
				{					
					// Other fields are parsed from their string by StringToValue; a null result
					// keeps the current value.
					object obj=SerializeHelp.StringToValue(fieldInfo.FieldType,list[index]);
					if(obj!=null)
					{
						fieldInfo.SetValue(this,obj); 
					}
					index++;
				}	
			}
		}
		public List<byte> Serialize()
		{
			List<byte> byteList=new List<byte>();
			foreach(FieldInfo fieldInfo in this.GetType().GetFields())	   
			{			
				// List<T> fields are written element by element: raw bytes for float, int and
				// byte, names for Unity objects, and SerializeObject for anything else.
				if (fieldInfo.FieldType.IsGenericType && fieldInfo.FieldType.GetGenericTypeDefinition()==typeof(List<>))
				{		
					System.Collections.IList iList=fieldInfo.GetValue(this) as System.Collections.IList;
					System.Type typeGeneric=fieldInfo.FieldType.GetGenericArguments()[0];
					// Element bytes are concatenated without separators. LoadField later splits
					// them by GetLength, so every element of one type must encode to that fixed
					// size.
					foreach(var value in iList)
					{
						if(typeGeneric==typeof(float)||typeGeneric==typeof(int)||typeGeneric==typeof(byte))
						{
							byteList.AddRange(SerializeHelp.GetBytes(value));
						}else if(SerializeHelp.IsRootType(typeGeneric,typeof(UnityEngine.Object)))
						{
							byteList.AddRange(SerializeHelp.SerializeObjectName(value as UnityEngine.Object));
						}
						else{
							byteList.AddRange(SerializeHelp.SerializeObject(value));	
						}					
					}
					byte[] listByte;
					if(typeGeneric==typeof(float))
					{
						listByte=SerializeHelp.SerializeListBytes(byteList.ToArray(),TypeCode.Single);
						byteList=new List<byte>(listByte);	
					}else if(typeGeneric==typeof(byte))
					{
						listByte=SerializeHelp.SerializeListBytes(byteList.ToArray(),TypeCode.Byte);
						byteList=new List<byte>(listByte);	
					}else if(typeGeneric==typeof(int))
					{
						listByte=SerializeHelp.SerializeListBytes(byteList.ToArray(),TypeCode.Int32);
						byteList=new List<byte>(listByte);	
					}else if(SerializeHelp.IsRootType(typeGeneric,typeof(UnityEngine.Object)))
					{
					}else
					{
						listByte=SerializeHelp.SerializeListBytes(byteList.ToArray(),TypeCode.Object);
						byteList=new List<byte>(listByte);	
					}					
					SerializeHelp.SerializeObject(fieldInfo.GetValue(this),typeof(List<>),byteList);
				}else if(SerializeHelp.IsRootType(fieldInfo.FieldType,typeof(UnityEngine.Object)))
				{
					// Unity objects are written as their name through SerializeObjectName, not as
					// their contents.
					byteList.AddRange(SerializeHelp.SerializeObjectName(fieldInfo.GetValue(this) as UnityEngine.Object));
				}
				else
				{	
					SerializeHelp.SerializeObject(fieldInfo.GetValue(this),fieldInfo.FieldType,byteList);
				}
			}
			return byteList;
		}

		/// <summary>
		/// Produces one string per field, except for Unity object fields and lists of Unity
		/// objects, which add no entry.
		/// </summary>
		public List<string> GetFieldValue()
		{
			List<string> aryRes=new List<string>();
			foreach(FieldInfo fieldInfo in this.GetType().GetFields())	   
			{			
				if (fieldInfo.FieldType.IsGenericType && fieldInfo.FieldType.GetGenericTypeDefinition()==typeof(List<>))
				{		
					List<byte> byteList=new List<byte>();
					System.Collections.IList iList=fieldInfo.GetValue(this) as System.Collections.IList;
					System.Type typeGeneric=fieldInfo.FieldType.GetGenericArguments()[0];
					foreach(var value in iList)
					{
						if(typeGeneric==typeof(float)||typeGeneric==typeof(int)||typeGeneric==typeof(byte))
						{
							byteList.AddRange(SerializeHelp.GetBytes(value));
						}else if(SerializeHelp.IsRootType(typeGeneric,typeof(UnityEngine.Object)))
						{
							byteList.AddRange(SerializeHelp.SerializeObjectName(value as UnityEngine.Object));
						}
						else{
							byteList.AddRange(SerializeHelp.SerializeObject(value));
						}						
					}
					byte[] listByte;
					if(typeGeneric==typeof(float))
					{
						listByte=SerializeHelp.SerializeListBytes(byteList.ToArray(),TypeCode.Single);
						aryRes.Add(SerializeHelp.BytesToString(listByte));
					}else if(typeGeneric==typeof(byte))
					{
						listByte=SerializeHelp.SerializeListBytes(byteList.ToArray(),TypeCode.Byte);
						aryRes.Add(SerializeHelp.BytesToString(listByte));
					}else if(typeGeneric==typeof(int))
					{
						listByte=SerializeHelp.SerializeListBytes(byteList.ToArray(),TypeCode.Int32);
						aryRes.Add(SerializeHelp.BytesToString(listByte));
					}else if(SerializeHelp.IsRootType(typeGeneric,typeof(UnityEngine.Object)))
					{
					}else
					{
						listByte=SerializeHelp.SerializeListBytes(byteList.ToArray(),TypeCode.Object);
						aryRes.Add(SerializeHelp.BytesToString(listByte));
					}					

				}else if(SerializeHelp.IsRootType(fieldInfo.FieldType,typeof(UnityEngine.Object)))
				{
					
				}else
				{	
					// ValueToString must produce text that StringToValue can parse back for the
					// same field type.
					aryRes.Add(SerializeHelp.ValueToString(fieldInfo.FieldType,fieldInfo.GetValue(this)));
				}
			}
			return aryRes;
		}
		public List<byte> GetBasicDeserializationBytes()
		{
			List<byte> aryRes=new List<byte>();	

			return aryRes;
		}
		/// <summary>
		/// Same walk as Serialize, but it appends plain values and Unity object names into the
		/// caller's list.
		/// </summary>
		public void SerializeField(List<byte> byteList)
		{
			foreach(FieldInfo fieldInfo in this.GetType().GetFields())	   
			{			
				if (fieldInfo.FieldType.IsGenericType && fieldInfo.FieldType.GetGenericTypeDefinition()==typeof(List<>))
				{		
					System.Collections.IList iList=fieldInfo.GetValue(this) as System.Collections.IList;
					System.Type typeGeneric=fieldInfo.FieldType.GetGenericArguments()[0];
					foreach(var value in iList)
					{
						if(typeGeneric==typeof(float)||typeGeneric==typeof(int)||typeGeneric==typeof(byte))
						{
							byteList.AddRange(SerializeHelp.GetBytes(value));
						}else if(SerializeHelp.IsRootType(typeGeneric,typeof(UnityEngine.Object)))
						{
							byteList.AddRange(SerializeHelp.SerializeObjectName(value as UnityEngine.Object));
						}
						else{
							byteList.AddRange(SerializeHelp.SerializeObject(value));
						}
					}
					byte[] listByte;	
					if(typeGeneric==typeof(float))
					{
						listByte=SerializeHelp.SerializeListBytes(byteList.ToArray(),TypeCode.Single);
						byteList=new List<byte>(listByte);	
					}else if(typeGeneric==typeof(byte))
					{
						listByte=SerializeHelp.SerializeListBytes(byteList.ToArray(),TypeCode.Byte);
						byteList=new List<byte>(listByte);	
					}else if(typeGeneric==typeof(int))
					{
						listByte=SerializeHelp.SerializeListBytes(byteList.ToArray(),TypeCode.Int32);
						byteList=new List<byte>(listByte);	
					}else if(SerializeHelp.IsRootType(typeGeneric,typeof(UnityEngine.Object)))
					{
					}
					else{
						listByte=SerializeHelp.SerializeListBytes(byteList.ToArray(),TypeCode.Object);
						byteList=new List<byte>(listByte);	
					}					
					SerializeHelp.SerializeObject(fieldInfo.GetValue(this),typeof(List<>),byteList);
					
				}else if(SerializeHelp.IsRootType(fieldInfo.FieldType,typeof(UnityEngine.Object)))
				{
					byteList.AddRange(SerializeHelp.SerializeObjectName(fieldInfo.GetValue(this) as UnityEngine.Object));
				}
				else
				{	
					SerializeHelp.SerializeObject(fieldInfo.GetValue(this),fieldInfo.FieldType,byteList);
				}
			}
		}
		
	}
}
