using UnityEngine;

public class FarClipper : MonoBehaviour
{
    [SerializeField] public Camera mainCam = null;
    [SerializeField] public Transform clipper = null;
    [SerializeField] public float offset = 2f;

    void Start()
    {
        if (mainCam == null)
            mainCam = Camera.main;
        clipper.gameObject.SetActive(true);
        Setup();
    }

    void Setup()
    {
        // Размер сферы отсечения устанавливаем так,
        // чтобы она всегда вторгалась за пределы камеры. 
        clipper.localScale = Vector3.one * (mainCam.farClipPlane - offset) * 2f;
    }
}
