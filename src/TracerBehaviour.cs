/*
 * Keeps a pool of ten tracers, updates them every frame and fires them in round-robin order.
 */
using System.Collections.Generic;
using UnityEngine;


public class TracerBehaviour : MonoBehaviour {
	
	public Material material;
	List<Tracer> tracers;
	int lastFiredTracer;

	void Start () {
		tracers = new List<Tracer>();

		for (int i = 0; i < 10; i++) {
			tracers.Add(new Tracer(this, material));
		}
		lastFiredTracer = 0;
	}

	void Update() {
		for (int i = 0; i < 10; i++) {
			tracers[i].Update();
		}
	}

	public void FireTracer(Transform muzzle, Vector3 target) {
		tracers[lastFiredTracer].Fire(muzzle, target);
		// The eleventh shot reuses the first tracer, even if it is still flying.
		lastFiredTracer = (lastFiredTracer + 1) % 10;
	}
}
