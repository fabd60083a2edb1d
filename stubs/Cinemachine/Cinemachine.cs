// Stand-in for Cinemachine 2.x: virtual cameras holding their settings, a framing transposer that places the
// camera on its follow target (screen position, distance, offset, simple damping), extensions called at each
// pipeline stage, and a brain that each LateUpdate takes the live camera (highest priority, the latest
// enabled on a tie), moves the Unity camera there with its lens, and raises CameraUpdatedEvent. No blends: cuts.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace Cinemachine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SaveDuringPlayAttribute : Attribute
    {
    }

    [Serializable]
    public struct LensSettings
    {
        public static LensSettings Default => new LensSettings(40f, 10f, 0.1f, 5000f, 0f);

        public float FieldOfView;
        public float OrthographicSize;
        public float NearClipPlane;
        public float FarClipPlane;
        public float Dutch;

        public LensSettings(float verticalFOV, float orthographicSize, float nearClipPlane, float farClipPlane, float dutch)
        {
            FieldOfView = verticalFOV;
            OrthographicSize = orthographicSize;
            NearClipPlane = nearClipPlane;
            FarClipPlane = farClipPlane;
            Dutch = dutch;
            Orthographic = false;
            Aspect = 1f;
        }

        // Taken from the brain's camera at each update.
        public bool Orthographic { get; set; }
        public float Aspect { get; set; }
    }

    public struct CameraState
    {
        public LensSettings Lens;
        public Vector3 RawPosition;
        public Quaternion RawOrientation;
        public Vector3 PositionCorrection;

        public Vector3 FinalPosition => RawPosition + PositionCorrection;
        /// <summary>
        /// The lens Dutch angle is left out of the final orientation in this stub, unlike
        /// Cinemachine, which rolls the camera by that angle.
        /// </summary>
        public Quaternion FinalOrientation => RawOrientation;
    }

    /// <summary>
    /// This stub declares no members, unlike Cinemachine's interface, which exposes the camera's
    /// name, priority, state and targets.
    /// </summary>
    public interface ICinemachineCamera
    {
    }

    public sealed class CinemachineCore
    {
        public enum Stage
        {
            Body,
            Aim,
            Noise,
            Finalize
        }

        private static CinemachineCore instance;

        public static CinemachineBrain.BrainEvent CameraUpdatedEvent = new CinemachineBrain.BrainEvent();

        public static CinemachineCore Instance => instance ?? (instance = new CinemachineCore());

        public int BrainCount => UnityEngine.StandIn.World.ActiveComponents<CinemachineBrain>().Count;

        public CinemachineBrain GetActiveBrain(int index) => UnityEngine.StandIn.World.ActiveComponents<CinemachineBrain>()[index];

        [LoopHook(LoopPhase.Reset)]
        private static void ResetCore()
        {
            instance = null;
            CameraUpdatedEvent = new CinemachineBrain.BrainEvent();
            CinemachineVirtualCameraBase.activations = 0;
        }

        [LoopHook(LoopPhase.LateUpdate)]
        private static void UpdateBrains()
        {
            foreach (CinemachineBrain brain in UnityEngine.StandIn.World.ActiveComponents<CinemachineBrain>())
            {
                if (brain.isActiveAndEnabled)
                {
                    brain.UpdateCamera(Time.deltaTime);
                }
            }
        }
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
    {
        internal static int activations;

        [NonSerialized] internal int activation;

        public int m_Priority = 10;

        public int Priority
        {
            get { return m_Priority; }
            set { m_Priority = value; }
        }

        public abstract Transform Follow { get; set; }

        public abstract CameraState State { get; }

        // False makes the next update place the camera without damping (set when the camera goes live).
        public bool PreviousStateIsValid { get; set; }

        public virtual void OnTargetObjectWarped(Transform target, Vector3 positionDelta)
        {
        }

        internal abstract void UpdateCameraState(Camera output, float deltaTime);

        protected virtual void OnEnable()
        {
            activation = ++activations;
        }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
        public CinemachineVirtualCameraBase VirtualCamera => GetComponent<CinemachineVirtualCameraBase>();

        public Transform FollowTarget => VirtualCamera != null ? VirtualCamera.Follow : null;

        public abstract CinemachineCore.Stage Stage { get; }

        public virtual void MutateCameraState(ref CameraState curState, float deltaTime)
        {
        }
    }

    public abstract class CinemachineExtension : MonoBehaviour
    {
        protected abstract void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime);

        internal void InvokePostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
            PostPipelineStageCallback(vcam, stage, ref state, deltaTime);
        }
    }

    // Its pipeline components and extensions are components on the same GameObject.
    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public Transform m_Follow;
        public LensSettings m_Lens = LensSettings.Default;

        [NonSerialized] private CameraState state;

        public override Transform Follow
        {
            get { return m_Follow; }
            set { m_Follow = value; }
        }

        public override CameraState State => state;

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponent<T>();

        public CinemachineComponentBase GetCinemachineComponent(CinemachineCore.Stage stage)
        {
            foreach (CinemachineComponentBase c in GetComponents<CinemachineComponentBase>())
            {
                if (c.Stage == stage)
                {
                    return c;
                }
            }
            return null;
        }

        public T AddCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            T added = gameObject.AddComponent<T>();
            CinemachineComponentBase old = GetCinemachineComponent(added.Stage);
            if (old != added)
            {
                DestroyImmediate(old);
            }
            return added;
        }

        public override void OnTargetObjectWarped(Transform target, Vector3 positionDelta)
        {
            if (target == Follow)
            {
                transform.position += positionDelta;
                state.RawPosition += positionDelta;
            }
        }

        internal override void UpdateCameraState(Camera output, float deltaTime)
        {
            state = new CameraState { Lens = m_Lens, RawPosition = transform.position, RawOrientation = transform.rotation };
            if (output != null)
            {
                state.Lens.Orthographic = output.orthographic;
                state.Lens.Aspect = output.aspect;
            }
            CinemachineExtension[] extensions = GetComponents<CinemachineExtension>();
            for (CinemachineCore.Stage stage = CinemachineCore.Stage.Body; stage <= CinemachineCore.Stage.Finalize; stage++)
            {
                CinemachineComponentBase c = GetCinemachineComponent(stage);
                if (c != null && c.enabled)
                {
                    c.MutateCameraState(ref state, deltaTime);
                }
                foreach (CinemachineExtension e in extensions)
                {
                    if (e.enabled)
                    {
                        e.InvokePostPipelineStageCallback(this, stage, ref state, deltaTime);
                    }
                }
            }
            transform.position = state.FinalPosition;
            transform.rotation = state.FinalOrientation;
            PreviousStateIsValid = true;
        }
    }

    // Puts the follow target (plus m_TrackedObjectOffset) at screen point (m_ScreenX, m_ScreenY), screen y
    // growing downwards as in Cinemachine, m_CameraDistance in front of the camera; each axis closes
    // 99% of the gap in its damping time. Dead and soft zones are not modelled.
    public class CinemachineFramingTransposer : CinemachineComponentBase
    {
        public Vector3 m_TrackedObjectOffset;
        public float m_XDamping = 1f;
        public float m_YDamping = 1f;
        public float m_ZDamping = 1f;
        public float m_ScreenX = 0.5f;
        public float m_ScreenY = 0.5f;
        public float m_CameraDistance = 10f;
        public bool m_UnlimitedSoftZone;

        public override CinemachineCore.Stage Stage => CinemachineCore.Stage.Body;

        public override void MutateCameraState(ref CameraState curState, float deltaTime)
        {
            Transform follow = FollowTarget;
            if (follow == null)
            {
                return;
            }
            LensSettings lens = curState.Lens;
            float height = lens.Orthographic ? 2f * lens.OrthographicSize : 2f * m_CameraDistance * Mathf.Tan(lens.FieldOfView * 0.5f * Mathf.Deg2Rad);
            float width = height * lens.Aspect;
            Vector3 target = follow.position + m_TrackedObjectOffset;
            // The screen offsets run along world x and y, and the distance along world -z,
            // whatever the camera's rotation; Cinemachine instead places the camera in its own
            // rotated screen space.
            Vector3 desired = new Vector3(target.x - (m_ScreenX - 0.5f) * width, target.y + (m_ScreenY - 0.5f) * height, target.z - m_CameraDistance);
            Vector3 previous = curState.RawPosition;
            if (VirtualCamera.PreviousStateIsValid)
            {
                desired = new Vector3(
                    previous.x + (desired.x - previous.x) * Damp(m_XDamping, deltaTime),
                    previous.y + (desired.y - previous.y) * Damp(m_YDamping, deltaTime),
                    previous.z + (desired.z - previous.z) * Damp(m_ZDamping, deltaTime));
            }
            curState.RawPosition = desired;
        }

        private static float Damp(float damping, float deltaTime)
        {
            return damping <= 0f ? 1f : 1f - Mathf.Exp(-4.6051702f * deltaTime / damping);
        }
    }

    public class CinemachineBlenderSettings : ScriptableObject
    {
    }

    public class CinemachineBrain : MonoBehaviour
    {
        [Serializable]
        public class BrainEvent : UnityEvent<CinemachineBrain>
        {
        }

        /// <summary>
        /// This field is never read in this stub, so a change of live camera is always an immediate
        /// cut; Cinemachine's brain would blend using these settings or its default blend.
        /// </summary>
        public CinemachineBlenderSettings m_CustomBlends;

        [NonSerialized] private CinemachineVirtualCameraBase live;

        public Camera OutputCamera => GetComponent<Camera>();

        public ICinemachineCamera ActiveVirtualCamera => live != null ? live : null;

        internal void UpdateCamera(float deltaTime)
        {
            CinemachineVirtualCameraBase best = null;
            foreach (CinemachineVirtualCameraBase vcam in UnityEngine.StandIn.World.ActiveComponents<CinemachineVirtualCameraBase>())
            {
                if (best == null || vcam.Priority > best.Priority || (vcam.Priority == best.Priority && vcam.activation > best.activation))
                {
                    best = vcam;
                }
            }
            if (best != live)
            {
                live = best;
                if (best != null)
                {
                    best.PreviousStateIsValid = false;
                }
            }
            if (live != null)
            {
                Camera output = OutputCamera;
                live.UpdateCameraState(output, deltaTime);
                CameraState state = live.State;
                transform.position = state.FinalPosition;
                transform.rotation = state.FinalOrientation;
                live.transform.position = state.FinalPosition;
                if (output != null)
                {
                    output.orthographicSize = state.Lens.OrthographicSize;
                    output.fieldOfView = state.Lens.FieldOfView;
                    output.nearClipPlane = state.Lens.NearClipPlane;
                    output.farClipPlane = state.Lens.FarClipPlane;
                }
            }
            CinemachineCore.CameraUpdatedEvent.Invoke(this);
        }
    }

    /// <summary>
    /// This class is empty in this stub, unlike Cinemachine's target group, which holds weighted
    /// targets and works out their bounds.
    /// </summary>
    public class CinemachineTargetGroup : MonoBehaviour
    {
    }
}
