/*
 * A floating debug text panel that follows the main camera. On setup and after every scene load it
 * takes the current main camera, sizes the panel for maxNumberOfLines lines and creates an anchor
 * object parented to that camera. Each frame it eases toward the anchor, turns to face along the
 * camera-to-panel direction, moves messages from a static queue into its history and redraws the
 * text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace Quarafen.Internal
{
    public class DebugUi : MasterSingleton<DebugUi>
    {

        public DebugUIAnchor anchorAt;
        public int maxNumberOfLines = 5;

        private const float LINE_HEIGHT = 32.0f;
        private const float Z_DEPTH = 5.0f;

        /// <summary>
        /// Static so AddMessageToQueue works without an instance; Update drains it.
        /// </summary>
        private static List<string> _messageQueue = new List<string>();

        private Camera _camera;
        private List<string> _messageHistory = new List<string>();
        private RectTransform _rectTransform;
        private Text _textField;
        private DebugUIAnchor _anchorAt;
        private Transform _anchorTransform;

        void Awake()
        {
            InitializeBase();
        }

        protected override void Initialize()
        {
            _rectTransform = GetComponent<RectTransform>();
            _textField = transform.Find("Text").GetComponent<Text>();
            // Each scene load re-reads Camera.main and creates a new anchor under it.
            SceneManager.sceneLoaded += (scene, mode) => { HandleSceneLoaded(); };
            InitializeInScene();
        }

        void InitializeInScene()
        {
            _camera = Camera.main;
            SetAnchor();
            SetPosition();
        }

        void HandleSceneLoaded()
        {
            InitializeInScene();
        }

        void Update()
        {        
            UpdatePosition();
            UpdateText();
        }

        public static void AddMessageToQueue(string s)
        {
            _messageQueue.Add(s);
        }

        private void UpdatePosition()
        {
            // Moves a fraction deltaTime × 5 of the remaining distance each frame (about 0.083 at
            // 60 fps), so the panel eases after the camera.
            transform.position = Vector3.Lerp(transform.position, _anchorTransform.position, Time.deltaTime * 5.0f);
            // Forward points from the camera toward the panel, so the panel faces away from the
            // camera.
            transform.rotation = Quaternion.LookRotation(transform.position - _camera.transform.position);

        }

        private void UpdateText()
        {
            // A change to anchorAt in the inspector moves the anchor on the next frame.
            if (_anchorAt != anchorAt)
            {
                _anchorAt = anchorAt;
                SetPosition();
            }
                
            while (_messageQueue.Count > 0)
            {
                // Each queued message goes to the front, so the newest is shown on top: queuing A
                // then B yields B above A.
                _messageHistory.Insert(0, _messageQueue[0]);
                _messageQueue.RemoveAt(0);
            }

            int overflowCount = _messageHistory.Count - maxNumberOfLines;

            if (overflowCount > 0)
            {
                // Drops the oldest entries past the limit; for example, 7 messages with 5 lines
                // removes the last 2.
                _messageHistory.RemoveRange(maxNumberOfLines, overflowCount);
            }

            string newText = string.Empty;

            for (int i = 0; i < _messageHistory.Count; i++)
            {
                newText += _messageHistory[i];
                if (i != _messageHistory.Count - 1)
                {
                    newText += "\n";
                }
            }

            _textField.text = newText;

        }

        void SetAnchor()
        {
            Rect rect = _rectTransform.rect;
            // Height is 32 units per allowed line, so 5 lines give 160.
            _rectTransform.sizeDelta = new Vector2(rect.width, maxNumberOfLines * LINE_HEIGHT);
            _anchorTransform = new GameObject("DebugUI_Anchor").transform;
            _anchorTransform.SetParent(_camera.transform);
        }
            
        void SetPosition()
        {
            // Offsets are the panel height scaled by 0.01, so 160 gives 1.6 units above or below
            // centre, at depth 5 in front of the camera.
            Vector3 corner = Vector3.up * _rectTransform.rect.height * 0.01f;
            Vector3 negativeCorner = Vector3.up * -_rectTransform.rect.height * 0.01f;

            switch (anchorAt)
            {
                case DebugUIAnchor.UpperCenter:
                    _anchorTransform.localPosition = new Vector3(0, corner.y, Z_DEPTH);
                    break;
                case DebugUIAnchor.MiddleCenter:
                    _anchorTransform.localPosition = new Vector3(0, 0, Z_DEPTH);
                    break;
                case DebugUIAnchor.BottomCenter:
                    _anchorTransform.localPosition = new Vector3(0, negativeCorner.y, Z_DEPTH);
                    break;
            }
        }
    }
}
