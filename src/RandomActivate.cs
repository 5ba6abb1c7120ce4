/*
 * On start, shows the image with a sprite picked at random from the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RandomActivate : MonoBehaviour {


	public Image Pic;

	public Sprite[] List;

	void Start () {
		Pic.sprite = List[Random.Range(0, List.Length)];
		Pic.gameObject.SetActive(true);
	}


}
