/*
 * One pooled bullet tracer. Fire places its hidden trail object at a muzzle and aims it at a
 * target. Each Update call then moves it forward until its half-second life runs out, and it hides
 * again.
 */
using UnityEngine;


public class Tracer {
	
	public float life;
	public bool isActive;
	public float speed = 100;
	public GameObject trace;
	public TrailRenderer trailRenderer;
	public Vector3 direction;
	public MonoBehaviour mono;
	
	public Tracer(MonoBehaviour instance, Material material) {
		life = 1;
		isActive = false;

		trace = new GameObject();
		trace.name = "Tracer";

		trailRenderer = trace.AddComponent<TrailRenderer>();
		trace.SetActive(false);
		
		trailRenderer.endWidth = 0.028f;
		trailRenderer.startWidth = 0.028f;
		trailRenderer.time = 0.03f;
		trailRenderer.material = material;

		trailRenderer.receiveShadows = false;
		trailRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		mono = instance;
	}

	public void Fire(Transform muzzle, Vector3 target) {
		life = 0.5f;
		isActive = true;
		trace.SetActive(true);
		trace.transform.position = muzzle.position;
		trace.transform.rotation = muzzle.rotation;
		// A tracer still in flight starts a new trail at the muzzle.
		trailRenderer.Clear();
		direction = (target - muzzle.position).normalized;
	}

	public void Update() {
		if (isActive) {
			// At 100 units per second for 0.5 seconds, a tracer travels about 50 units, however
			// far away the target is.
			trace.transform.position = trace.transform.position + direction * Time.deltaTime * speed;

			life -= Time.deltaTime;
			if (life < 0) {
				isActive = false;
				trace.SetActive(false);
			}
		}
	}
}
