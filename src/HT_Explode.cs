/*
 * When it hits an object tagged Hat, it spawns an explosion and removes itself.
 */
using UnityEngine;

public class HT_Explode : MonoBehaviour {

	public GameObject explosion;
	public ParticleSystem[] effects;


	void OnCollisionEnter2D (Collision2D collision) {
		if(collision.gameObject.tag == "Hat") {
			Instantiate(explosion, transform.position, transform.rotation);
			foreach(ParticleSystem part in effects) {
				// Particles are unparented and stopped so they fade out for one second instead of
				// vanishing with the object.
				part.transform.parent = null;
				part.Stop();
				Destroy(part.gameObject, 1f);
			}
			Destroy(gameObject);
		}
	}
}
