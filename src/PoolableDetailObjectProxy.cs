/*
 * Keeps where a detail object goes and which prefab it uses, and holds the pooled instance only
 * while it is visible.
 */
using System;
using UnityEngine;

    [Serializable]
    public class PoolableDetailObjectProxy
    {
        private readonly Vector3 _position;
        private readonly Vector3 _upVector;
        private readonly DetailObject _detailObjectPrefab;

        [SerializeField] private DetailObject _detailObject;

        public PoolableDetailObjectProxy(Vector3 position, Vector3 upVector, DetailObject detailObjectPrefab)
        {
            _position = position;
            _upVector = upVector;
            _detailObjectPrefab = detailObjectPrefab;
        }

        public void NotifyBecameVisible()
        {
            // The pool places the object with identity rotation. Setting transform.up then tilts
            // it to the stored terrain normal.
            _detailObject = SimplePool.Create(_detailObjectPrefab, _position, Quaternion.identity);
            _detailObject.transform.up = _upVector;
        }

        public void NotifyBecameInvisible()
        {
            SimplePool.Release(_detailObject);
        }
    }
