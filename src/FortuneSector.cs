/*
 * Tags a wheel segment with a reward type and amount, and turns a press on it into a spin request.
 * Awake finds the scene's Fortune, and OnPointerDown forwards the press to FakeSpin on that
 * object's FortuneView.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FortuneSector : MonoBehaviour, IPointerDownHandler {

    private Fortune fortune;
    public GameObject staticPart;
    public SectorType sectorType;
    public int amount;

    public enum SectorType
    {
        Coins,
        Magnet,
        Turbo,
        TripleRockets,
        Revive
    }

    void Awake()
    {
        if (fortune == null)
            fortune = FindObjectOfType<Fortune>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        fortune.gameObject.GetComponent<FortuneView>().FakeSpin();
    }
}
