/*
 * Supplies a paged view with spacing, a page count, and pages created or removed by index.
 */
using UnityEngine;

public interface IPageProvider {

    float GetSpacing();

    int GetNumberOfPages();

    RectTransform ProvidePage(int index);

    void RemovePage(int index, RectTransform page);

}
