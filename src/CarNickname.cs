/*
 * Shows a nickname object over a car in online games while the ShowNickName setting is on. A
 * setting change only takes effect inside a Photon room. Once a main camera exists, the object is
 * turned to face it every frame.
 */
using UnityEngine;
using System.Collections;

public class CarNickname : MonoBehaviour
{
    readonly Quaternion _rotatateQuaternion = Quaternion.Euler(new Vector3(0,180,0));

    Transform _cameraTransform;

    Transform _thisTransform;

    void Awake()
    {
        GameSettings.OnParamValueChange += SetingsChange;
        EnableNickName(GameSettings.ShowNickName);
        // This runs after EnableNickName, so it overrides that result and also requires being in
        // an online game.
        gameObject.SetActive(GameModeController.InGame && GameModeController.Online && GameSettings.ShowNickName);
    }

    void OnDestroy()
    {
        GameSettings.OnParamValueChange -= SetingsChange;
    }

    private void SetingsChange(string s)
    {
        if (s == "ShowNickName")
        {
            EnableNickName(GameSettings.ShowNickName);
        }
    }

    void EnableNickName(bool enable)
    {
        if (!PhotonNetwork.inRoom)
            return;

        gameObject.SetActive(enable);
    }

    void Start()
    {
        _thisTransform = transform;

        StartCoroutine(FindCamera());
    }

    IEnumerator FindCamera()
    {
        Camera camera;
        do
        {
            camera = Camera.main;
            // Polls once per frame until Camera.main exists, and Update does nothing until then.
            yield return null;
        } while (camera == null);

        _cameraTransform = camera.transform;
    }

    void Update()
    {
        if(_cameraTransform == null)
            return;

        _thisTransform.LookAt(_cameraTransform);

        // LookAt aims the forward axis at the camera, and the extra 180° yaw turns the object so
        // that its back faces the camera.
        _thisTransform.rotation *= _rotatateQuaternion;
    }
}
