/*
 * Keeps isInsideCam true while this object's viewport position, refreshed each Update, lies within
 * a 0.1 margin around the main camera's view; a coroutine started on enable flips the flag on each
 * crossing.
 */
using System.Collections;
using UnityEngine;

public class WarningEvent : MonoBehaviour
	{
		private Vector2 _posByCam;
		public bool isInsideCam;

		private void OnEnable()
		{
			StartCoroutine(CheckInCamera());
		}

		//Check warning near in Camera or not
		private IEnumerator CheckInCamera()
		{
			// Waits so Update has set _posByCam first; its default (0,0) would read as inside.
			yield return new WaitForEndOfFrame();
			while (true)
			{
				isInsideCam = false;
				// Viewport runs 0 to 1, so x = 1.05 still counts as inside.
				yield return new WaitWhile(() => _posByCam.x <= -0.1f || _posByCam.x >= 1.1f || _posByCam.y <= -0.1f || _posByCam.y >= 1.1f);
				isInsideCam = true;
				yield return new WaitWhile(() => _posByCam.x >= -0.1f && _posByCam.x <= 1.1f && _posByCam.y >= -0.1f && _posByCam.y <= 1.1f);
			}
		}

		private void Update()
		{
			_posByCam = Camera.main.WorldToViewportPoint(transform.position);
		}

		private void FixedUpdate()
		{
		}
	}
