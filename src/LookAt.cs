/*
 * Eases this object's rotation toward facing lookAtTarget every frame.
 */
using UnityEngine;


public class LookAt : MonoBehaviour {


   private Transform _transform;
   public Transform lookAtTarget;
   public float rotSpeed = 10f;      
   
   void Awake () {
      _transform = transform;
   }   
      
   void Update() {         
      if (lookAtTarget != null) { 
         // Each frame covers the fraction deltaTime*rotSpeed of the remaining turn; at 60 fps and
         // 10 that is about 0.17, so the turn slows as it nears the target.
         _transform.rotation = Quaternion.Slerp(_transform.rotation,
                                                Quaternion.LookRotation(lookAtTarget.position - _transform.position),
                                                Time.deltaTime * rotSpeed);
      }
   }
}
