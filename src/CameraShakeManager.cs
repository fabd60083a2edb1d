/*
 * Wraps one virtual camera's framing transposer and a set of impulse sources keyed by shake type.
 * Awake captures the camera's starting damping and screen Y into static fields, and ResetCamera
 * restores them. GenerateCameraShake fires the impulse mapped to a type using the game's shake
 * setting. ShurikenStackCameraShake maps a count of 1 to 3 onto three of those types.
 */
using Cinemachine;
using VelvaBex.SerializableDictionary;
using UnityEngine;


public class CameraShakeManager : Singleton<CameraShakeManager>
{
    [SerializeField] CinemachineVirtualCamera vCam;

    public static float xDamp;
    public static float yDamp;
    public static float defaultScreenY;
    [SerializeField] SerializableDictionary<CameraShakeType, CinemachineImpulseSource> camShake = new SerializableDictionary<CameraShakeType, CinemachineImpulseSource>();

    public CinemachineFramingTransposer VirtualCamera { get; set; }
    protected override void Awake()
    {
        base.Awake();
        VirtualCamera = vCam.GetCinemachineComponent<CinemachineFramingTransposer>();
        // These statics hold the values captured by the most recent Awake; ResetCamera, including
        // the call just below, writes them back.
        xDamp = VirtualCamera.m_XDamping;
        yDamp = VirtualCamera.m_YDamping;
        defaultScreenY = VirtualCamera.m_ScreenY;

        ResetCamera();
    }

    public void ResetCamera()
    {
        VirtualCamera.m_XDamping = xDamp;
        VirtualCamera.m_YDamping = yDamp;
        VirtualCamera.m_ScreenY = defaultScreenY;
        VirtualCamera.m_UnlimitedSoftZone = false;
        // Only X and Y are zeroed; the current Z offset is kept.
        VirtualCamera.m_TrackedObjectOffset = new Vector3(0, 0, VirtualCamera.m_TrackedObjectOffset.z);
        VirtualCamera.m_ZDamping = 1f;
    }

    public void GenerateCameraShake(CameraShakeType _type)
    {
        // A type with no mapped source is ignored.
        if (camShake.TryGetValue(_type, out var shake))
        {
            // The impulse originates from this manager's position rather than where the source was
            // placed.
            shake.transform.position = transform.position;
            // Clearing active impulses first makes the new shake replace any still running instead
            // of adding to it.
            CinemachineImpulseManager.Instance.Clear();
            var shakeSetting = Singleton<GameManager>.Instance.GameSettingManager.GetCameraShakeSetting();
            shake.GenerateImpulse(shakeSetting);
        }
    }

    public void ShurikenStackCameraShake(int _weakPoint)
    {
        // Any value other than 1, 2 or 3 produces no shake.
        switch (_weakPoint)
        {
            case 1:
                GenerateCameraShake(CameraShakeType.ShurikenStack1);
                break;
            case 2:
                GenerateCameraShake(CameraShakeType.ShurikenStack2);
                break;
            case 3:
                GenerateCameraShake(CameraShakeType.ShurikenStack3);
                break;

        }
    }

}
