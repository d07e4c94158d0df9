// Stand-in for Cinemachine: a virtual camera holding a position and lens, and the brain that puts the live one on its Camera.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
	[Serializable]
	public struct LensSettings
	{
		public float OrthographicSize;
	}

	public struct CameraState
	{
		public Vector3 RawPosition;
		public Vector3 FinalPosition;
	}

	/// <summary>
	/// No damping or noise: the camera's state is its transform's position.
	/// </summary>
	public class CinemachineVirtualCamera : MonoBehaviour
	{
		internal static readonly List<CinemachineVirtualCamera> Active = new List<CinemachineVirtualCamera>();

		public LensSettings m_Lens;

		public CameraState State => new CameraState { RawPosition = transform.position, FinalPosition = transform.position };

		private void OnEnable() => Active.Add(this);

		private void OnDisable() => Active.Remove(this);
	}

	/// <summary>
	/// Sits beside the main Camera; after each frame's updates it gives the Camera the position and
	/// orthographic size of the most recently enabled virtual camera.
	/// </summary>
	public class CinemachineBrain : MonoBehaviour
	{
		private void LateUpdate()
		{
			CinemachineVirtualCamera.Active.RemoveAll(c => c == null);
			if (CinemachineVirtualCamera.Active.Count == 0)
			{
				return;
			}

			var live = CinemachineVirtualCamera.Active[^1];
			var camera = GetComponent<Camera>();
			camera.transform.position = live.transform.position;
			camera.orthographicSize = live.m_Lens.OrthographicSize;
		}
	}
}
