/*
 * Plays pooled particle effects, loading each type's prefab once from Resources and reusing an
 * instance once its system's duration has passed since its last play. The static overload reaches
 * the pool through the instance stored in Awake, so Awake must run first. The map overload centres
 * the effect in a block cell and shades it by light. It also shows a patch of the block's face
 * texture and picks a sound clip by zone.
 */
using Mivalix;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mivalix.Particles
{
	public class ParticleManager : MonoBehaviour
	{
		private static ParticleManager instance;

		public static void InstantiateOne(ParticleType type, Vector3 position, Quaternion rotation)
		{
			// The load path comes from the enum name, e.g. CrackParticles/Particle_SMALL.
			if (!instance.particlePrefabs.ContainsKey(type))
				instance.particlePrefabs.Add(type, Resources.Load<GameObject>("CrackParticles/Particle_" + type.ToString()));

			if (!instance.particles.ContainsKey(type))
				instance.particles.Add(type, new List<ParticleData>());

			ParticleData particle = null;
			// The first entry whose last play started more than one duration ago is free: played
			// at 10s with a duration of 2s, it can be reused after 12s.
			for (int i = 0; i < instance.particles[type].Count; i++)
			{
				ParticleData data = instance.particles[type][i];
				if (Time.time > data.lastActivated + data.particleSystem.duration)
				{
					particle = data;
					break;
				}
			}

			// No entry is free, so the pool grows by one.
			if (particle == null)
			{
				particle = new ParticleData();
				particle.go = GameObject.Instantiate(instance.particlePrefabs[type]);
				particle.particleSystem = particle.go.GetComponent<ParticleSystem>();
				particle.renderer = particle.particleSystem.GetComponent<Renderer>();
				particle.sound = particle.go.GetComponent<AudioSource>();
				instance.particles[type].Add(particle);
			}

			particle.lastActivated = Time.time;

			particle.go.transform.position = position;
			particle.go.transform.rotation = rotation;
			particle.particleSystem.Play();
			if (particle.sound != null && particle.sound.clip != null)
			{
				particle.sound.PlayDelayed(0.25f);
			}
		}

		private Dictionary<ParticleType, GameObject> particlePrefabs = new Dictionary<ParticleType, GameObject>();
		/// <summary>
		/// Both overloads share this dictionary, so instances of one type pool together.
		/// </summary>
		private Dictionary<ParticleType, List<ParticleData>> particles = new Dictionary<ParticleType, List<ParticleData>>();
		/// <summary>
		/// Assigned to the renderer of each new map-overload instance.
		/// </summary>
		public Material mapObjectMaterial;

		protected void Awake()
		{
			instance = this;
		}

		public void InstantiateOne(Map map, ParticleType size, Vector3i position, DataBlock block, TimeZone zone)
		{
			if (!this.particlePrefabs.ContainsKey (size))
				this.particlePrefabs.Add (size, Resources.Load<GameObject> ("CrackParticles/Particle_" + size.ToString ()));

			if (!this.particles.ContainsKey (size))
				this.particles.Add (size, new List<ParticleData> ());

			ParticleData particle = null;
			for (int i = 0; i < this.particles[size].Count; i++)
			{
				ParticleData data = this.particles [size] [i];
				if (Time.time > data.lastActivated + data.particleSystem.duration)
				{
					particle = data;
					break;
				}
			}

			if(particle == null)
			{
				particle = new ParticleData();
				particle.go = GameObject.Instantiate(this.particlePrefabs[size]);
				particle.particleSystem = particle.go.GetComponent<ParticleSystem>();
				particle.renderer = particle.particleSystem.GetComponent<Renderer>();
				particle.sound = particle.go.GetComponent<AudioSource>();
				// Assigned once: the reads below then reuse the renderer's own copy on every play.
				particle.renderer.material = this.mapObjectMaterial;
				this.particles[size].Add(particle);
			}

			particle.lastActivated = Time.time;

			// Adding half a unit moves the effect from the cell corner to the cell centre.
			particle.go.transform.position = (Vector3)position + new Vector3(0.5f, 0.5f, 0.5f);
			// Light is divided by 13 and floored at 0.3: a result of 13 gives 1, and a result of 2
			// gives 0.3 instead of about 0.15.
			float lightLevel = Mathf.Max(0.3f, LightComputerUtils.ComputeLight(position, SunLightmap.instance, Map.instance) / 13f);
			Face[] faces = Face.GetFaceList(block.block);
			if(faces.Length > 0)
			{
				// Uses the second face when there are two or more, otherwise the only one.
				Rect rect =  faces[Mathf.Min(1, faces.Length - 1)].rect;
				// The offset is a random 1/4 to 3/4 of the rect and the scale is a sixth, so the
				// sampled patch stays inside the face rect.
				particle.renderer.material.mainTextureOffset = rect.position + new Vector2(rect.size.x * UnityEngine.Random.Range(3f, 9f) / 12f, rect.size.y * UnityEngine.Random.Range(3f, 9f) / 12f);
				particle.renderer.material.mainTextureScale = rect.size / 6f;
			}
			particle.renderer.material.SetColor("_Light", new Color(lightLevel, lightLevel, lightLevel, 1f));
			particle.particleSystem.Play();
			if (particle.sound != null && block.block != null)
			{
				switch (size)
				{
				case ParticleType.SMALL:
					// Clips are indexed by zone minus one, so zone 1 selects index 0.
					particle.sound.clip = block.block.hitAudioClip[(int)zone - 1];
					break;
				// Medium and large effects both use the crack clip.
				case ParticleType.MEDIUM:
					particle.sound.clip = block.block.crackAudioClip[(int)zone - 1];
					break;
				case ParticleType.LARGE:
					particle.sound.clip = block.block.crackAudioClip[(int)zone - 1];
					break;
				}

				if(particle.sound.clip != null)
					particle.sound.PlayDelayed(0.125f);
			}
		}

		/// <summary>
		/// Searches the original materials of the chunk containing the position for an exact name
		/// match, returning null when none match.
		/// </summary>
		private Material GetMaterialByName(Vector3i position, string material)
		{
			Material[] materials = Map.instance.grid.Get(WorldPosition.ToChunkPosition(position)).GetChunkRenderer().originalMaterials;
			for (int i = 0; i < materials.Length; i++)
			{
				if (materials[i].name.Equals(material))
					return materials[i];
			}
			return null;
		}

		/// <summary>
		/// A pool entry holding cached components and the time of its last play.
		/// </summary>
		private class ParticleData
		{
			public GameObject go;
			public ParticleSystem particleSystem;
			public Renderer renderer;
			public float lastActivated;
			public AudioSource sound;
		}
	}
}
