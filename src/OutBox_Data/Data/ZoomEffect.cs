/*
 * Drives a circle-mask shader on this object's UI Image, either as a zoom circle or as a light
 * halo around a world point. World positions become 0-to-1 screen coordinates for _CirclePosition,
 * and radius, invert and anti-aliasing are set per mode. Only InitZoom and CenterOn create the
 * material copy, so one of them must run before StartZoom, StartUnZoom or UpdateCircle.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZoomEffect : MonoBehaviour
{
	private Material effectMat;
	private Vector3 centerWorldPosition;
	private bool onZoom;
	private bool lightHalo;
	private float lightHaloRadius;

	/// <summary>
	/// OnScreenBlack copies onZoom into this, and CenterOn does nothing while it is true. Only
	/// ResetZoom clears it, and only when the halo is active.
	/// </summary>
	private bool forceCenter;

	/// <summary>
	/// While true, UpdateCircle re-projects the stored zoom center on every call.
	/// </summary>
	private bool needRefreshPosition;

	private void TryInit()
	{
		if (this.effectMat == null)
		{
			Image image = base.GetComponent<Image>();
			// Using a copy keeps these shader changes off any material that other Images share.
			this.effectMat = new Material(image.material);
			image.material = this.effectMat;
			this.UpdateCircle(0f, 0f);
			this.centerWorldPosition = Vector3.zero;
			this.needRefreshPosition = false;
		}
	}

	public void InitZoom(Vector3 zoomWorldPosition)
	{
		this.TryInit();
		this.centerWorldPosition = zoomWorldPosition;
		this.onZoom = false;
	}

	public void ResetZoom()
	{
		if (this.lightHalo)
		{
			this.lightHalo = false;
			this.SetActive(false);
			this.forceCenter = false;
		}
	}

	public void StartZoom()
	{
		this.needRefreshPosition = true;
		this.RefreshZoomPosition(this.centerWorldPosition);
		this.onZoom = true;
	}

	public void StartUnZoom()
	{
		this.needRefreshPosition = false;
		// Unzooming centers the circle on the screen and stops the position refreshes.
		this.effectMat.SetVector("_CirclePosition", new Vector4(0.5f, 0.5f, 0f, 0f));
		this.onZoom = false;
	}

	public bool OnZoom()
	{
		return this.onZoom;
	}

	public void SwitchZoom()
	{
		if (this.onZoom)
		{
			this.StartUnZoom();
		}
		else
		{
			this.StartZoom();
		}
	}

	public void UpdateCircle(float circleRadius, float circleInvert)
	{
		if (this.lightHalo)
		{
			// In halo mode, a nonzero invert shrinks the circle to 0, and otherwise the radius is
			// capped at the halo radius. With a halo radius of 0.2, a request of 0.5 draws 0.2.
			// The halo radius also becomes the anti-aliasing width, compared with 0.002 in zoom
			// mode.
			if (circleInvert != 0f)
			{
				this.effectMat.SetFloat("_CircleRadius", 0f);
			}
			else
			{
				this.effectMat.SetFloat("_CircleRadius", Mathf.Clamp(circleRadius, 0f, this.lightHaloRadius));
			}
			this.effectMat.SetFloat("_CircleInvert", 0f);
			this.effectMat.SetFloat("_CircleAntiAliasing", this.lightHaloRadius);
		}
		else
		{
			this.effectMat.SetFloat("_CircleRadius", circleRadius);
			this.effectMat.SetFloat("_CircleInvert", circleInvert);
			this.effectMat.SetFloat("_CircleAntiAliasing", 0.002f);
		}
		if (this.needRefreshPosition)
		{
			this.RefreshZoomPosition(this.centerWorldPosition);
		}
	}

	public void CenterOn(Vector3 centerWorldPosition, float circleRadius, bool refreshMaterial)
	{
		if (!this.forceCenter)
		{
			this.TryInit();
			this.RefreshZoomPosition(centerWorldPosition);
			if (refreshMaterial)
			{
				this.effectMat.SetFloat("_CircleRadius", circleRadius);
				this.effectMat.SetFloat("_CircleInvert", 0f);
				this.effectMat.SetFloat("_CircleAntiAliasing", circleRadius);
			}
			this.lightHalo = true;
			this.lightHaloRadius = circleRadius;
		}
	}

	private void RefreshZoomPosition(Vector3 centerWorldPosition)
	{
		Vector2 screenPosition = GameController.GetInstance().GetCameraController().GetCamera().WorldToScreenPoint(centerWorldPosition);
		// Dividing by the screen size gives 0-to-1 coordinates: pixel (960, 540) on a 1920×1080
		// screen becomes (0.5, 0.5).
		this.effectMat.SetVector("_CirclePosition", new Vector4(screenPosition.x / Screen.width, screenPosition.y / Screen.height, 0f, 0f));
	}

	public bool IsUseForHalo()
	{
		return this.lightHalo;
	}

	public void OnScreenBlack()
	{
		this.forceCenter = this.onZoom;
	}

	public bool IsActive()
	{
		return base.gameObject.activeSelf;
	}

	public void SetActive(bool active)
	{
		base.gameObject.SetActive(active);
	}
}
