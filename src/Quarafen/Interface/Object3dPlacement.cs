/*
 * Shows a downloaded 3D model ad inside the box defined by this object's transform. Once the ad
 * manager is validated, FinishInitialization finds a camera, registers with the manager, asks for
 * the first ad unit and builds a "Contents" child to hold the model. The tracker is added on the
 * first placement update and must exist before an ad unit arrives. HandleAdUnitReady then
 * instantiates the prefab, scales it to fit the box and hands its renderers and a trigger collider
 * to the tracker. RevolveAd tears down the current model and requests the next one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Quarafen.Interface;
using Quarafen.Internal;

namespace Quarafen.Interface
{
    /// <summary>
    /// Represents a 3d loaded-in content slot where 3d models are displayed
    /// </summary>
    public class Object3dPlacement : Placement
    {

        #region Public Fields
        public Mesh gizmoMesh;
        public Color color = Color.cyan;
        public Object3dAlignment modelAlignment;
        /// <summary>
        /// Copied into _isHidden when the container is built, so changing it after
        /// FinishInitialization has no effect.
        /// </summary>
        public bool startHidden;
        #endregion

        #region Private Fields
        private bool _isHidden;
        [SerializeField]
        private Transform contentContainer;
        private PlacementAccessor accessor;
        private Object3dAdUnit loadedAdUnit;
        private GameObject activeAdUnitModel;
        private Object3dPlacementTracker tracker;
        private bool trackerInitialized;
        private Camera sceneCamera;
        #endregion

        #region Public Properties
        public bool IsHidden
        {
            get 
            {
                return _isHidden;
            }
            // Needs the container built by FinishInitialization; hiding deactivates the whole
            // container and the model with it.
            set
            {
                contentContainer.gameObject.SetActive(!value);
                _isHidden = value;
            }
        }
        #endregion


        #region Public Methods
        /// <summary>
        /// Request a new ad unit, replacing the previous one once available.  If no more content is available, the
        /// content will not change.
        /// </summary>
        public void RevolveAd()
        {
            // Clearing loadedAdUnit here is what lets HandleAdUnitReady accept the next unit;
            // without it the new unit would only raise AssetReady.
            TryDeactivateCurrentAdUnit();
            AdManager.RequestNextObject3dAdUnit(accessor);
        }

        /// <summary>
        /// Requests a unit without clearing the current one, so when it arrives HandleAdUnitReady
        /// leaves the shown model in place and only raises AssetReady.
        /// </summary>
        public void PrefetchNextAd()
        {
            AdManager.RequestNextObject3dAdUnit(accessor);
        }
        #endregion

        protected override void Initialize()
        {
            // Destroys any existing container and tracker before the base class runs setup, so the
            // container in use is the one FinishInitialization builds.
            if (contentContainer != null)
            {
                Destroy(contentContainer.gameObject);
                Destroy(tracker);
            }

            base.Initialize();
        }
        #region Private Methods

        /// <summary>
        /// Prefers the camera tagged MainCamera. Otherwise it accepts an enabled camera only when
        /// it is the only one, and it logs a warning and returns false for none or several.
        /// </summary>
        private bool FindSceneCamera(out Camera sceneCamera)
        {
            if (Camera.main != null)
            {
                sceneCamera = Camera.main;
                return true;
            }

            List<Camera> camerasInScene = new List<Camera>();
            Camera[] allCameras = Camera.allCameras;
            foreach (Camera cam in allCameras) {
                if (cam.enabled)
                    camerasInScene.Add(cam);
            }

            if (camerasInScene.Count > 1)
            {
                QuarafenLogger.LogWarning("Multiple cameras have been enabled in this scene.  Please tag one of them as \"MainCamera.\"");
                sceneCamera = null;
                return false;
            }

            if (camerasInScene.Count == 1)
            {
                sceneCamera = camerasInScene[0];
                return true;
            }

            QuarafenLogger.LogWarning("There are no active cameras in the scene. Please be sure to enable at least 1 camera.");
            sceneCamera = null;
            return false;
        }

        protected override void FinishInitialization()
        {
            accessor = ToAccessor();
            if (!FindSceneCamera(out sceneCamera))
            {
                DeactivatePlacement();
                return;
            }
            
            // A refused registration turns this object off; the warning gives closeness to another
            // placement as the reason.
            if(!AdManager.TryRegisterObject3dPlacement(accessor))
            {
                gameObject.SetActive(false);
                QuarafenLogger.LogWarning("An Object3dPlacement has been positioned too close to another placement and has been disabled");
                return;
            }

            AdManager.RequestNextObject3dAdUnit(accessor);
            // A child with zeroed local position and rotation and unit scale, on the ad layer, so
            // content placed in it follows this transform.
            contentContainer = new GameObject().transform;
            contentContainer.gameObject.layer = AdManager.QuarafenLayer;
            contentContainer.SetParent(transform);
            contentContainer.localPosition = Vector3.zero;
            contentContainer.localScale = Vector3.one;
            contentContainer.localRotation = Quaternion.Euler(Vector3.zero);
            contentContainer.name = "Contents";
            _isHidden = startHidden;
            contentContainer.gameObject.SetActive(!_isHidden);
        }
        #endregion

        #region Implemented abstract members of Placement

        protected override void HandlePlacementUpdate(bool isSandbox)
        {
            base.HandlePlacementUpdate(isSandbox);
            // The base call stores the sandbox flag; the tracker is added once, on the first
            // update.
            if(!trackerInitialized)
            {
                InitializeTracker();
            }
        }

        protected override void HandleAdUnitReady(AdUnit adUnit)
        {
            // Only takes a unit when none is shown; the cast assumes the manager delivers 3D units
            // to this placement.
            if(loadedAdUnit == null)
            {
                loadedAdUnit = (Object3dAdUnit)adUnit;

                AdManager.DequeueObject3dAdUnit(placementId, loadedAdUnit);

                ActivateAdUnit(loadedAdUnit);
            }
            OnAssetReady();
        }

        private void ActivateAdUnit(Object3dAdUnit adUnit)
        {
            activeAdUnitModel = Instantiate(adUnit.Prefab);
            activeAdUnitModel.layer = AdManager.QuarafenLayer;

            Renderer[] renderers = activeAdUnitModel.GetComponentsInChildren<Renderer>();

            // A default Bounds has zero size at the origin, so the merged result always includes
            // the local origin. For example, mesh bounds from (1,1,1) to (2,2,2) give (0,0,0) to
            // (2,2,2).
            Bounds bounds = new Bounds();
            foreach(MeshRenderer mr in renderers.OfType<MeshRenderer>())
            {

                GameObject meshObject = mr.gameObject;
                var meshFilter = meshObject.GetComponent<MeshFilter>();
                if(meshFilter == null || meshFilter.sharedMesh == null)
                {
                    QuarafenLogger.LogError(string.Format("[{0}] has null sharedMesh for gameObject [{1}]", adUnit.Prefab.name, meshObject.name));
                    continue;
                }

                // Reading materials gives this renderer its own material instances, and each one
                // is switched to the legacy diffuse shader.
                foreach(Material mat in mr.materials)
                {
                    mat.shader = Shader.Find("Legacy Shaders/Diffuse");
                }

                Bounds meshBounds = meshFilter.sharedMesh.bounds;
                bounds.Encapsulate(meshBounds);
                if ((meshBounds.max-meshBounds.min).magnitude <= float.Epsilon)
                {
                    QuarafenLogger.LogError(string.Format("[{0}] has mesh [{1}] with no bounds! Check asset.", adUnit.Prefab.name, meshFilter.gameObject.name));
                }


            }

            Vector3 trackerScale = tracker.transform.lossyScale;
            Vector3 objectSize = bounds.max-bounds.min;
            // Picks the largest uniform scale that fits the model in the tracker's box. The
            // tracker is on this object, so its lossy scale is the box the gizmo draws. For
            // example, box (2,2,2) and model size (4,1,1) give min(0.5, 2, 2) = 0.5.
            float objectScale = Mathf.Min(trackerScale.x/objectSize.x, trackerScale.y/objectSize.y, trackerScale.z/objectSize.z);

            // The collider goes on the first renderer found, which may not be a MeshRenderer.
            GameObject colliderObject = renderers[0].gameObject;

            activeAdUnitModel.transform.position = transform.position;
            activeAdUnitModel.transform.rotation = transform.rotation;
            activeAdUnitModel.transform.localScale = Vector3.one * objectScale;

            if(modelAlignment == Object3dAlignment.Bottom)
            {
                // Local (0,-0.5,0) of the tracker is the centre of the box's bottom face; the
                // model is then raised by its scaled half height so it rests on that face.
                activeAdUnitModel.transform.position = tracker.transform.TransformPoint(0f,-0.5f,0f);
                Vector3 pos = activeAdUnitModel.transform.position;
                pos += activeAdUnitModel.transform.up * (bounds.extents.y * objectScale);
                activeAdUnitModel.transform.position = pos;
            }


            activeAdUnitModel.transform.SetParent(contentContainer, true);
             
            // The trigger collider takes the merged mesh bounds in the collider object's local
            // space and is passed to the tracker along with the renderers.
            BoxCollider collider = colliderObject.AddComponent<BoxCollider>();
            collider.isTrigger = true;
            collider.center = bounds.center;
            collider.size = bounds.size;
            tracker.StartTrackingAdUnit(adUnit, renderers, collider);
            activeAdUnitModel.SetActive(true);



        }

        private void TryDeactivateCurrentAdUnit()
        {
            if(activeAdUnitModel != null)
            {
                Destroy(activeAdUnitModel);
                activeAdUnitModel = null;
            }
            tracker.EndTrackingAdUnit();
            loadedAdUnit = null;
        }
        #endregion

        private void InitializeTracker()
        {
            tracker = gameObject.AddComponent<Object3dPlacementTracker>();
            tracker.Initialize(accessor, contentContainer, sceneCamera);
            trackerInitialized = true;
        }

        private void OnDrawGizmos()
        {
            // Shows in the editor the box the model is scaled to fit, using the mesh when one is
            // set.
            Gizmos.color = color;
            if (gizmoMesh != null)
            {
                Gizmos.DrawMesh(gizmoMesh, transform.position, transform.rotation, transform.lossyScale);
            }
            else
            {
                Gizmos.DrawWireCube(transform.position, transform.lossyScale);
            }
        }
    }
}
