/*
 * Keeps pre-instantiated, inactive copies of a template, with a matching free flag for each copy.
 * Get activates a free copy and grows the pool by one when none is free. Return deactivates the
 * copy and puts it back under the controller.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolController : MonoBehaviour {
	[SerializeField] GameObject template;
	[SerializeField] int objectsNumber;
	
	private List<GameObject> instances = new List<GameObject>();
	private List<bool> isFree = new List<bool>();
	
	
	private void Awake() {
		if (transform.parent == null) DontDestroyOnLoad(gameObject);
		prespawnObjects();
	}
	
	public void Init (GameObject prefab, int number) {
		template = prefab;
		objectsNumber = number;
		prespawnObjects();
	}
	
	private void prespawnObjects() {
		if (template == null) return;
		while (instances.Count < objectsNumber) {
			GameObject obj = Instantiate(template, transform);
			obj.SetActive(false);
			obj.name = template.name;
			instances.Add(obj);
			isFree.Add(true);
		}
	}

	public T Get<T>(Transform parent) where T : MonoBehaviour {
		GameObject obj = Get(parent);
		return obj.GetComponent<T>();
	}
	
	public GameObject Get (Transform parent) {
	    GameObject obj = null;
		// Scans every entry and keeps the last free one found, so the highest free index is handed
		// out.
		for (int num = 0; num < objectsNumber; num++) {
			if (isFree[num]) {
				obj = instances[num].gameObject;
			}
		}
		
		// With no free copy, objectsNumber grows by one and prespawnObjects adds exactly one
		// instance, which the second scan then finds.
		if(obj == null) {
			objectsNumber++;
			prespawnObjects();
			
			for (int num = 0; num < objectsNumber; num++) {
				if (isFree[num]) {
					obj = instances[num].gameObject;
				}
			}
		}
		
		obj.transform.SetParent(parent);
		
		obj.gameObject.SetActive(true);
		
		int index = instances.IndexOf(obj.gameObject);
		isFree[index] = false;
		return obj;
	}
	/// <summary>
	/// Precondition: obj must be one of this pool's instances.
	/// </summary>
	public void Return (GameObject obj) {
		int index = instances.IndexOf(obj);
		isFree[index] = true;
		obj.transform.SetParent(transform);
		obj.gameObject.SetActive(false);
	}
}
