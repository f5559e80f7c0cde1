/*
 * Exposes the colour of this object's renderer material as a property, using the renderer cached
 * in Awake.
 */
using UnityEngine;


[RequireComponent(typeof(TextMesh))]
public class SetTextColor : MonoBehaviour {


   private Renderer _renderer;   


   public Color color
   {
      get
      {
         // Before Awake, or when there is no renderer, reads give white and writes are dropped.
         if (_renderer != null) { 
            return _renderer.material.color; 
         } else {       
            return Color.white;
         }
      }
      set
      {
         if (_renderer != null) { 
            _renderer.material.color = value; 
         }
      }
   }  


   void Awake () {
      _renderer = renderer;
   }    
}
