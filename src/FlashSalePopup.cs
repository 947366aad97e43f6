/*
 * Drives a sale popup with header and body text, an icon object that replaces the previous one and
 * sits in front of a background, and a thumbnail sprite filled in from a store item.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

public class FlashSalePopup : MonoBehaviour
{
    public SpriteText header;
    public SpriteText bodyText;
    private GameObject _icon;
    public GameObject iconBG;
    public Sprite sprite;
    public Material[] thumbnailMaterials;

    public GameObject icon
    {
        // Destroys any old icon first, so only one stays under the background, and expects a
        // non-null value. The new icon is moved 1 unit toward negative z from the background's
        // world position, and its MeshRenderer is switched on.
        set
        {
            if(_icon)
            {
                GameObject.Destroy(_icon);
            }
            
            _icon = value;
            _icon.transform.parent = iconBG.transform;
            
            _icon.transform.position = new Vector3(iconBG.transform.position.x,
                                                   iconBG.transform.position.y,
                                                   iconBG.transform.position.z - 1);
            _icon.gameObject.GetComponent<MeshRenderer>().enabled = true;
            
        }
    }
    
    public void setThumbnailByStoreItemInfo(StoreItemInfo storeItemInfo)
    {
        // materialIndex must be a valid index into thumbnailMaterials.
        FacebookUiUtils.AssignSpriteStoreItemInfoThumbnail(sprite, thumbnailMaterials[storeItemInfo.materialIndex],
                                                           storeItemInfo);
    }
}
