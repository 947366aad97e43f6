/*
 * On enable, fetches the material for key from ObjectLocalizer.instance and assigns it to this
 * object's MeshRenderer, at most once.
 */
using UnityEngine;

public class MaterialLocalizer : MonoBehaviour {
    public string key;

    MeshRenderer _renderer;
    bool _swapped;

    void OnEnable() {
        if (!_renderer) {
            _renderer = gameObject.GetComponent<MeshRenderer>();
        }

        // _swapped stays false when the instance or the material is missing, so a later enable
        // tries again.
        if (!_swapped) {
            if (ObjectLocalizer.instance == null) {
                return;
            }

            var material = ObjectLocalizer.instance.GetMaterialForKey(key);
            if (material) {
                _renderer.material = material;
                _swapped = true;
            }
        }
    }
}
