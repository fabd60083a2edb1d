/*
 * Passes this object's transform to its Props in Awake; this runs in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MoveableBackGround : MonoBehaviour
{
   public Props prop;
   
   private void Awake()
   {
      prop.transform = transform;
   }
}
