/*
 * Scatters three layers of clouds and starts their animations, or stops them all. Resuffle places
 * each cloud of a layer at a random offset from a base that grows with every cloud: 300 units for
 * the top and bottom layers and 200 for the middle. It then activates the cloud and calls Play.
 * Stop only calls Stop on each controller.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudAnimationManager : MonoBehaviour {
	
	[SerializeField]
	private List<CloudAnimationController> topCloudList;
	[SerializeField]
	private List<CloudAnimationController> bottomCloudList;
	[SerializeField]
	private List<CloudAnimationController> middleCloudList;
	
	void Start () {
		
	}

	public void Resuffle() {
		float x_base = 0;
		
		foreach (CloudAnimationController tc in topCloudList) {
			// For the third top cloud the base is 600, so x lands between 260 and 610 and y
			// between 315 and 380.
			tc.gameObject.transform.localPosition = new Vector3(Random.Range(-340f,10f)+x_base,Random.Range(315f,380f),0);
			tc.gameObject.SetActive(true);
			tc.Play();
			x_base +=300;
		}
		x_base = 0;
		foreach (CloudAnimationController dc in bottomCloudList) {
			dc.gameObject.transform.localPosition = new Vector3(Random.Range(-340f,10f)+x_base,Random.Range(-309f,-390f),0);			
			dc.gameObject.SetActive(true);
			dc.Play();		
			x_base +=300;
		}
		
		x_base = 0;
		foreach (CloudAnimationController mc in middleCloudList) {
			mc.gameObject.transform.localPosition = new Vector3(Random.Range(-340f,10f)+x_base,Random.Range(203f,-203f),0);			
			mc.gameObject.SetActive(true);
			mc.Play();				
			x_base +=200;
		}
	}
	
	/// <summary>
	/// Stops the top, bottom and middle layers.
	/// </summary>
	public void Stop() {
		foreach (CloudAnimationController tc in topCloudList) {
			tc.Stop();
		}
		foreach (CloudAnimationController dc in bottomCloudList) {
			dc.Stop();
		}		
		foreach (CloudAnimationController mc in middleCloudList) {
			mc.Stop();
		}
	}
}
