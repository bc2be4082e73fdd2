/*
 * Fades the view between clear and a solid colour by drawing a mesh at the main camera's position
 * and animating its material alpha. FadeToClear and FadeToColor set a direction and a timer.
 * Update counts the timer down and lerps the alpha. When the timer runs out, drawing continues
 * only after a fade to colour. Start begins with a fade from black to clear.
 */
using UnityEngine;

namespace GVR.Visual
{
    public class ScreenFade : MonoBehaviour
    {
        public Material mat;
        public Mesh mesh;

        public float FadeTime = .5f;
        public float FadeToClearDelay = .5f;

        float _fadingTime;
        Color _color = Color.black;

        /// <summary>
        /// -1 means fading to clear, +1 fading to the colour, and 0 idle.
        /// </summary>
        int _direction;
        /// <summary>
        /// Whether the mesh is drawn this frame; after a fade finishes it stays true only when the
        /// fade was toward the colour.
        /// </summary>
        bool _draw;

        Camera _camera;

        void Start()
        {
            FadeToClear(false);
        }

        void Update()
        {
            if (_direction == 0)
            {
                if (_draw)
                {
                    // Camera.main is looked up on every draw, so a change of the main camera is
                    // picked up.
                    _camera = Camera.main;
                    UnityEngine.Graphics.DrawMesh(mesh, _camera.transform.position,
                        Quaternion.identity, mat,
                        LayerMask.NameToLayer("Default"), null);
                }

                return;
            }

            _fadingTime -= Time.deltaTime;
            // With FadeTime 0.5 and FadeToClearDelay 0.5 the timer starts at 1.0; while it stays
            // above 0.5 the ratio clamps to 1, so prog is 0 and alpha holds at 1 for the delay,
            // then drops to 0 over the last 0.5 seconds.
            var prog = 1f - Mathf.Clamp01(_fadingTime / FadeTime);
            if (_direction < 0)
            {
                _color.a = Mathf.Lerp(1f, 0f, prog);
            }
            else if (_direction > 0)
            {
                _color.a = Mathf.Lerp(0f, 1f, prog);
            }

            mat.color = _color;

            if (_fadingTime <= 0f)
            {
                _draw = _direction > 0;
                _direction = 0;
            }
            if (_draw)
            {
                _camera = Camera.main;
                UnityEngine.Graphics.DrawMesh(mesh, _camera.transform.position,
                    Quaternion.identity, mat,
                    LayerMask.NameToLayer("Default"), null);
            }
        }

        public void FadeToClear(bool instant = false)
        {
            _direction = -1;
            _fadingTime = FadeToClearDelay + FadeTime;
            if (instant)
            {
                // A zero timer makes the next Update set prog to 1 and alpha to 0, and stop
                // drawing at once.
                _fadingTime = 0f;
            }
            _draw = true;
        }

        public void FadeToColor()
        {
            _direction = 1;
            _fadingTime = FadeTime;
            _draw = true;
        }
    }
}
