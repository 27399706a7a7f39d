/*
 * Sets a camera's orthographic size once, on Awake, from a resolution policy. The component's own
 * policy wins unless it is None, in which case App.Instance's policy is used. The static
 * CurrentResolutionPolicy applies the same fallback to the most recently awakened instance, which
 * is held in active. Utility2d computes the size.
 */
using UnityEngine;

namespace Framework
{
    public class CameraResolutionPolicy : MonoBehaviour
    {
		public static CameraResolutionPolicy active = null;

        // Set in editor
        public Camera theCamera;

        // If None, then get resolution policy from App.Instance
        public ResolutionPolicy resolutionPolicy = ResolutionPolicy.None;
        // 允许缩小画布 

        public bool adaptSmallerScreen;

        public static ResolutionPolicy CurrentResolutionPolicy
        {
            get
            {
                // Unlike UpdateCamera, this returns None when neither source gives a policy.
                ResolutionPolicy res = ResolutionPolicy.None;
                if (active)
                {
                    res = active.resolutionPolicy;
                }

                if (res == ResolutionPolicy.None && App.Instance)
                {
                    res = App.Instance.resolutionPolicy;
                }
                return res;
            }
        }
        	
        void UpdateCamera()
        {
			if (!theCamera)
				return;

			// Defaults to ShowAll when this component's policy is None and no App instance exists.
			ResolutionPolicy policy = ResolutionPolicy.ShowAll;
            if (resolutionPolicy == ResolutionPolicy.None) 
			{
				if (App.Instance) {
					policy = App.Instance.resolutionPolicy;
				}
			} else {
				policy = resolutionPolicy;
			}

            // With adaptSmallerScreen set, a screen smaller than the design falls back to ShowAll.
            if (adaptSmallerScreen && Utility2d.IsScreenSmallerThanDesign(policy))
            {
                policy = ResolutionPolicy.ShowAll;
            }

            float ortho = Utility2d.CalcCameraOrthoSize(policy);
            // A non-positive result leaves the camera's size as it was.
            if (ortho > 0)
            {
                theCamera.orthographicSize = ortho;
            }
        }

        void Awake()
        {
			active = this;

            // The camera comes from the editor field, then a Camera on this object, then
            // Camera.main.
            if(!theCamera)
            {
                theCamera = GetComponent<Camera>();
                if(!theCamera)
                {
                    theCamera = Camera.main;
                }
            }

			UpdateCamera ();
		}

    }
}
