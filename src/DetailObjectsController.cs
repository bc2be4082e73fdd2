/*
 * Scatters detail objects over the active terrain and keeps them instantiated only while near the
 * view. The Generate context menu stores random positions, terrain normals and prefabs in
 * serialized descriptors. Start turns each descriptor into a culling sphere and a proxy at the
 * same index. The CullingGroup's visibility events then make the matching proxy take an object
 * from the pool or give it back.
 */
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

    public class DetailObjectsController : MonoBehaviour
    {
        [SerializeField] private int _detailObjectCount = 2000;
        [SerializeField] private float _detailObjectCullingSize = 5.0f;

        [SerializeField] private Camera _targetCullingCamera;
        [SerializeField] private DetailObjectDescriptor[] _detailObjectDescriptors;
        [SerializeField] private DetailObject[] _detailObjectPrefabs;
        [SerializeField] private PerlinNoiseVectorFieldGenerator _vectorFieldGenerator;

        private CullingGroup _cullingGroup;
        private PoolableDetailObjectProxy[] _detailObjectProxies;

        private void Start()
        {
            _cullingGroup = new CullingGroup();

            var boundingSpheres = _detailObjectDescriptors
                .Select(a => new BoundingSphere()
                {
                    position = a.Position,
                    radius = _detailObjectCullingSize
                }).ToArray();

            _detailObjectProxies = _detailObjectDescriptors
                .Select(a => new PoolableDetailObjectProxy(a.Position, a.upVector, a.Prefab)).ToArray();

            // The group reports events by sphere index, which matches _detailObjectProxies because
            // both arrays are built from _detailObjectDescriptors in the same order.
            _cullingGroup.SetBoundingSpheres(boundingSpheres);
            _cullingGroup.targetCamera = _targetCullingCamera;
            _cullingGroup.onStateChanged = OnCullingGroupStateChanged;
        }

        private void OnDestroy()
        {
            _cullingGroup.Dispose();
        }

        private void OnDrawGizmosSelected()
        {
            for (var i = 0; i < _detailObjectDescriptors.Length; i++)
            {
                var detailObjectDescriptor = _detailObjectDescriptors[i];
                Gizmos.DrawWireSphere(detailObjectDescriptor.Position, _detailObjectCullingSize);
            }
        }

        private void OnCullingGroupStateChanged(CullingGroupEvent cullingGroupEvent)
        {
            if (cullingGroupEvent.hasBecomeVisible)
                _detailObjectProxies[cullingGroupEvent.index].NotifyBecameVisible();

            if (cullingGroupEvent.hasBecomeInvisible)
                _detailObjectProxies[cullingGroupEvent.index].NotifyBecameInvisible();
        }

        /// <summary>
        /// Runs from the inspector context menu and replaces all descriptors with
        /// _detailObjectCount new random ones. Start must run afterwards for them to take effect.
        /// </summary>
        [ContextMenu("Generate")]
        private void Generate()
        {
            var activeTerrain = Terrain.activeTerrain;
            var terrainSize = activeTerrain.terrainData.size;

            _detailObjectDescriptors = new DetailObjectDescriptor[_detailObjectCount];

            for (var i = 0; i < _detailObjectDescriptors.Length; i++)
            {
                Vector3 upVector;
                var position = GetRandomPointOnTerrainWithOffset(out upVector);

                _detailObjectDescriptors[i].Position = position;
                _detailObjectDescriptors[i].upVector = upVector;
                // Random.Range with int arguments excludes the upper bound, so any prefab index
                // from 0 to Length - 1 can be picked.
                _detailObjectDescriptors[i].Prefab = _detailObjectPrefabs[Random.Range(0, _detailObjectPrefabs.Length)];
            }
        }

        /// <summary>
        /// Picks normalized x and z in 0..1 and scales them by the terrain size. It offsets by the
        /// terrain position to get a world point and sets its height with SampleHeight. It then
        /// reads the surface normal at the same normalized coordinates into upVector. For example,
        /// 0.5 and 0.25 on a 1000 by 1000 terrain at the origin give x 500, z 250.
        /// </summary>
        private Vector3 GetRandomPointOnTerrainWithOffset(out Vector3 upVector)
        {
            var terrain = Terrain.activeTerrain;

            var randomTerrainX = Random.Range(0.0f, 1.0f);
            var randomTerrainZ = Random.Range(0.0f, 1.0f);

            var w = randomTerrainX * terrain.terrainData.size.x;
            var h = randomTerrainZ * terrain.terrainData.size.z;

            var pos = terrain.transform.position + new Vector3(w, 0, h);
            pos.y = terrain.SampleHeight(pos);

            upVector = terrain.terrainData.GetInterpolatedNormal(randomTerrainX, randomTerrainZ);

            return pos;
        }

        [System.Serializable]
        private struct DetailObjectDescriptor
        {
            public Vector3 Position;
            public Vector3 upVector;
            public DetailObject Prefab;
        }
    }
