/*
 * Points the main camera from one mount at a time, using static calls that work only after
 * OnEnable has stored the instance. Each Set method reparents the camera to the observer, an
 * archer's view or an archer's close-up mount, and zeroes its local pose. It then hands the
 * CloseCamera layer either to the separate close camera, in the archer views, or to the main
 * camera.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour 
{
	public Transform mainCameraTransform;
	/// <summary>
	/// Holds the most recently enabled instance.
	/// </summary>
	static private CameraManager cameraManager;

	public Camera mainCamera;
	public Camera closeCamera;
	public Transform observerTransform;


	private const string Layer_Default = "Default";
	private const string Layer_CloseCamera = "CloseCamera";


	void OnEnable()
	{
		cameraManager = this;
		SetObserverCamera();
	}

	static public void SetObserverCamera()
	{
		// Zeroing the local pose makes the camera take the mount's position and rotation exactly.
		cameraManager.mainCameraTransform.parent = cameraManager.observerTransform;
		cameraManager.mainCameraTransform.localPosition = Vector3.zero;
		cameraManager.mainCameraTransform.localRotation = Quaternion.identity;

		SetupCloseCameraRenderers(false);
	}

	static public void SetPlayerCamera()
	{
		cameraManager.mainCameraTransform.parent = Archery.playerArcher.cameraPosition;
		cameraManager.mainCameraTransform.localPosition = Vector3.zero;
		cameraManager.mainCameraTransform.localRotation = Quaternion.identity;

		SetupCloseCameraRenderers(true);
	}

	static public void SetEnemyCamera()
	{
		cameraManager.mainCameraTransform.parent = Archery.enemyArcher.cameraPosition;
		cameraManager.mainCameraTransform.localPosition = Vector3.zero;
		cameraManager.mainCameraTransform.localRotation = Quaternion.identity;

		SetupCloseCameraRenderers(true);
	}


	static public void SetPlayerCloseUpCamera()
	{
		cameraManager.mainCameraTransform.parent = Archery.playerArcher.closeUpCameraPosition;
		cameraManager.mainCameraTransform.localPosition = Vector3.zero;
		cameraManager.mainCameraTransform.localRotation = Quaternion.identity;

		SetupCloseCameraRenderers(false);
	}

	static public void SetEnemyCloseUpCamera()
	{
		cameraManager.mainCameraTransform.parent = Archery.enemyArcher.closeUpCameraPosition;
		cameraManager.mainCameraTransform.localPosition = Vector3.zero;
		cameraManager.mainCameraTransform.localRotation = Quaternion.identity;

		SetupCloseCameraRenderers(false);
	}


	static public void SetupCloseCameraRenderers(bool setupForCloseCamera)
	{
		// Bit for the layer; for example, layer 8 gives 256.
		int CloseCameraLayerBitWise = 1 << LayerMask.NameToLayer(CameraManager.Layer_CloseCamera);

		if(setupForCloseCamera)
		{
			// XOR is done only when the bit is set, so it acts as a clear; without the check it
			// would switch the layer back on when it is already off.
			if((cameraManager.mainCamera.cullingMask & CloseCameraLayerBitWise) == CloseCameraLayerBitWise)
			{
				cameraManager.mainCamera.cullingMask =  cameraManager.mainCamera.cullingMask ^ CloseCameraLayerBitWise;
			}
			cameraManager.closeCamera.cullingMask = cameraManager.closeCamera.cullingMask | CloseCameraLayerBitWise;
		}
		else
		{
			if((cameraManager.closeCamera.cullingMask & CloseCameraLayerBitWise) == CloseCameraLayerBitWise)
			{
				cameraManager.closeCamera.cullingMask =  cameraManager.closeCamera.cullingMask ^ CloseCameraLayerBitWise;
			}
			// Every call leaves the CloseCamera layer drawn by exactly one of the two cameras.
			cameraManager.mainCamera.cullingMask =  cameraManager.mainCamera.cullingMask | CloseCameraLayerBitWise;
		}
	}

}
