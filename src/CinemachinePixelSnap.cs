/*
 * Snaps the final position of a Cinemachine virtual camera to the pixel grid during the Finalize
 * stage. The grid size comes from an enabled PixelPerfectCamera with a positive assets PPU, and
 * otherwise from the orthographic size and the screen height. Example: a PPU of 16 gives 0.0625
 * units per pixel, so x = 1.03 becomes round(16.48) × 0.0625 = 1.0.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.U2D;

[ExecuteAlways]
[AddComponentMenu("Cinemachine/Extensions/Pixel Snap Correction")]
[SaveDuringPlay]
public sealed class CinemachinePixelSnap : CinemachineExtension
{
    private PixelPerfectCamera _ppc;
    private Camera _renderCam;

    protected override void PostPipelineStageCallback(
        CinemachineVirtualCameraBase vcam,
        CinemachineCore.Stage stage,
        ref CameraState state,
        float deltaTime)
    {
        if (stage != CinemachineCore.Stage.Finalize)
            return;

        // The render camera is looked up once; after it is found, neither it nor the
        // PixelPerfectCamera is fetched again.
        CacheComponents();
        if (_renderCam == null)
            return;

        float unitsPerPixel = GetUnitsPerPixel(in state);

        Vector3 raw = state.RawPosition;
        raw.x = Mathf.Round(raw.x / unitsPerPixel) * unitsPerPixel;
        raw.y = Mathf.Round(raw.y / unitsPerPixel) * unitsPerPixel;
        state.RawPosition = raw;
    }

    private void CacheComponents()
    {
        if (_renderCam != null) return;

        if (CinemachineCore.Instance.BrainCount > 0)
            _renderCam = CinemachineCore.Instance.GetActiveBrain(0)?.OutputCamera;

        // Falls back to the main camera when there is no brain or the brain has no output camera.
        if (_renderCam == null)
            _renderCam = Camera.main;
        if (_renderCam != null)
            _ppc = _renderCam.GetComponent<PixelPerfectCamera>();
    }

    private float GetUnitsPerPixel(in CameraState state)
    {
        if (_ppc != null && _ppc.enabled && _ppc.assetsPPU > 0)
            return 1f / _ppc.assetsPPU;
        // Fallback: one screen pixel in world units, since the visible height is twice the
        // orthographic size.
        return (state.Lens.OrthographicSize * 2f) / Screen.height;
    }
}
