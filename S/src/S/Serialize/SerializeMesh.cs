/*
 * Mirrors a Mesh, its bone weights and its bounds into plain arrays and nested objects, and
 * rebuilds a mesh from them. SerializeMeshInfo captures every vertex stream in its constructor. It
 * wraps each BoneWeight in a SerializeBoneWeightInfo so the weights can go through the reflective
 * byte format. NewMesh or ReadValue pushes the arrays back onto a mesh.
 */
namespace S.Serialize
{
	using UnityEngine;
	using System.Collections.Generic;
	/// <summary>
	/// Holds the four bone indices and weights of one vertex as a class, so a BoneWeight can be
	/// stored. NewBoneWeight rebuilds the struct field by field.
	/// </summary>
	public class SerializeBoneWeightInfo:SerializeBase
	{
		public int boneIndex0;
		public int boneIndex1;
		public int boneIndex2;
		public int boneIndex3;
		public float weight0;
		public float weight1;
		public float weight2;
		public float weight3;
		public SerializeBoneWeightInfo()
		{

		}
		public SerializeBoneWeightInfo(BoneWeight bone)
		{
			boneIndex0=bone.boneIndex0;
			boneIndex1=bone.boneIndex1;
			boneIndex2=bone.boneIndex2;
			boneIndex3=bone.boneIndex3;
			weight0=bone.weight0;
			weight1=bone.weight1;
			weight2=bone.weight2;
			weight3=bone.weight3;


		}
		public BoneWeight NewBoneWeight()
		{
			return new BoneWeight(){boneIndex0=boneIndex0,boneIndex1=boneIndex1,boneIndex2=boneIndex2,boneIndex3=boneIndex3,
				weight0=weight0,weight1=weight1,weight2=weight2,weight3=weight3};
		}


	}
	/// <summary>
	/// Plain holder for the five Bounds vectors. Unlike the other types here, it does not derive
	/// from SerializeBase.
	/// </summary>
	public class SerializeBoundsInfo
	{
		public Vector3 center;
		public Vector3 extents;
		public Vector3 max;
		public Vector3 min;
		public Vector3 size;
		public SerializeBoundsInfo()
		{

		}
		public SerializeBoundsInfo(Bounds bounds)
		{
			center=bounds.center;
			extents=bounds.extents;
			max=bounds.max;
			min=bounds.min;
			size=bounds.size;
		}
		public Bounds ReadValue(Bounds bounds)
		{
			bounds.center=center;
			bounds.extents=extents;
			bounds.max=max;
			bounds.min=min;
			bounds.size=size;
			return bounds;
		}
		

	}
	public class SerializeMeshInfo:SerializeBase
	{
		public Matrix4x4[] bindposes;
		public SerializeBoneWeightInfo[] boneWeights;
		public SerializeBoundsInfo bounds;
		public Color[] colors;
		public Color32[] colors32;
		public Vector3[] normals;
		public Vector4[] tangents;
		public int[] triangles;
		public Vector2[] uv;
		public Vector2[] uv2;
		public Vector2[] uv3;
		public Vector2[] uv4;
		public Vector3[] vertices;
		public SerializeMeshInfo()
		{

		}
		public SerializeMeshInfo(Mesh mesh)
		{
			vertices=mesh.vertices;
			triangles=mesh.triangles;
			uv=mesh.uv;
			uv2=mesh.uv2;
			uv3=mesh.uv3;
			uv4=mesh.uv4;
			colors=mesh.colors;
			colors32=mesh.colors32;
			tangents=mesh.tangents;
			normals=mesh.normals;
			bounds=new SerializeBoundsInfo(mesh.bounds);
			BoneWeight[] meshBoneWeights=mesh.boneWeights;
			// There is one wrapper per vertex weight, so this array's length equals
			// mesh.boneWeights.Length, which is zero for a mesh without skinning.
			boneWeights=new SerializeBoneWeightInfo[meshBoneWeights.Length];
			for(int i=0;i<meshBoneWeights.Length;i++)
			{
				boneWeights[i]=new SerializeBoneWeightInfo(meshBoneWeights[i]);
			}
			bindposes=mesh.bindposes;
		}
		public SerializeMeshInfo(byte[] bytes):base(bytes)
		{

		}
		public void ReadValue(Mesh mesh)
		{
			// Vertices are assigned first because Unity rejects triangle indices and per-vertex
			// arrays that do not fit the mesh's current vertex count.
			mesh.vertices=vertices;
			mesh.triangles=triangles;
			mesh.uv=uv;
			mesh.uv2=uv2;
			mesh.uv3=uv3;
			mesh.uv4=uv4;
			mesh.colors=colors;
			mesh.colors32=colors32;
			mesh.tangents=tangents;
			mesh.normals=normals;
			if(bounds==null)
			{
				Debug.Log(bounds);
			}
			mesh.bounds=bounds.ReadValue(mesh.bounds);
			List<BoneWeight> weightList=new List<BoneWeight>();
			for(int i=0;i<boneWeights.Length;i++)
			{
				weightList.Add(boneWeights[i].NewBoneWeight());
			}
			mesh.boneWeights=weightList.ToArray();
			mesh.bindposes=bindposes;
		}
		/// <summary>
		/// Returns a fresh Mesh on every call, filled through ReadValue; the caller owns it.
		/// </summary>
		public Mesh NewMesh()
		{
			Mesh mesh=new Mesh();
			ReadValue(mesh);
			return mesh;
		}
	}
}
