/*
 * Packs an AudioClip's samples into one byte per sample plus a table of 255 evenly spaced levels,
 * and rebuilds a clip from them. The constructor reads the sample data, optionally thins it by
 * zipRate, then quantizes it. NewAudioClip maps each byte back through the level table and writes
 * the result into a newly created clip.
 */
namespace S.Serialize
{
	using UnityEngine;
	using System.Collections.Generic;
	
	public class SerializeAudioClipInfo:SerializeBase
	{
		public int length;
		public int channels;
		public int frequency;
		public List<byte> ids=new List<byte>();
		public List<float> samples=new List<float>();
		public SerializeAudioClipInfo(AudioClip audioClip,float zipRate=1f,bool oneChannel=true)
		{
			// zipRate is capped at 1, so a clip can only be thinned, never stretched.
			if(zipRate>1f)
			{
				zipRate=1f;
			}
			frequency=audioClip.frequency;
			length=audioClip.samples;
			float[] aryData;
			if(oneChannel)
			{
				aryData=new float[audioClip.samples];
			}else
			{
				aryData=new float[audioClip.samples*audioClip.channels];                                 
			}
			channels=oneChannel?1:audioClip.channels;
			audioClip.GetData(aryData,0);

			if(zipRate!=1f)
			{
				// For example, zipRate 0.5 gives addRate 2, so 1000 samples become ceil(500) =
				// 500. Entry i takes source sample floor(2i), which keeps every second sample, and
				// length and frequency are halved to match.
				float addRate=1f/zipRate;
				int length=Mathf.CeilToInt(aryData.Length*zipRate);
				float[] zipData=new float[length];
				for(int i=0;i<zipData.Length;i++)
				{
					zipData[i]=aryData[Mathf.FloorToInt(i*addRate)]; 
				}
				aryData=zipData;
				this.length=Mathf.FloorToInt(this.length*zipRate);
				this.frequency=Mathf.FloorToInt(audioClip.frequency*zipRate);
			}



			if(oneChannel)
			{
				if(audioClip.channels!=1)
				{
					this.frequency=Mathf.FloorToInt(frequency*audioClip.channels);
				}
			}

			float minValue=float.MaxValue;
			float maxValue=float.MinValue;
			foreach(var v in aryData)
			{
				if(v<minValue)
				{
					minValue=v;
				}
				if(v>maxValue)
				{
					maxValue=v;
				}
			}
			float range=maxValue-minValue;
			float add=range/254;			 
			for(int i=0;i<255;i++)
			{
				float value=minValue+add*i;
				samples.Add(value);
			}
			foreach(var v in aryData)
			{	
				// Each sample becomes floor((v - min) / range * 254), so the minimum maps to 0 and
				// the maximum maps to 254, which fits in a byte.
				int id=Mathf.FloorToInt((v-minValue)/range*254);
				ids.Add((byte)id);
			}
		}
		public SerializeAudioClipInfo(byte[] bytes):base(bytes)
		{
			
		}
		public AudioClip NewAudioClip()
		{
			AudioClip audioClip=AudioClip.Create(string.Empty,length,channels,frequency,false);
			List<float> aryData=new List<float>();
			foreach(var v in ids)
			{
				int id=v;
				aryData.Add(samples[id]);
			}
			audioClip.SetData(aryData.ToArray(),0);
			return audioClip;
		}		
	}

}
