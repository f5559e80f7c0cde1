/*
 * Starts sequences from sequenceArray as coroutines on this component, either the first one
 * automatically at Start or one chosen by reference or by name.
 */
using UnityEngine;


[AddComponentMenu("Sequence Player")]
public class SequencePlayer : MonoBehaviour {

   public Sequence[] sequenceArray;
   public bool playAtStart = true;

   void Start () { 
      if (this.playAtStart) { 
         this.Play();
      }
   }
   
   /// Play first sequence
   public void Play() {
      if (this.sequenceArray != null && this.sequenceArray.Length > 0) {
         this.Play(this.sequenceArray[0]);
      }
   }
     
   /// Play sequence by name
   public void Play(string seqName) {
      Play(this.GetSequenceByName(seqName));
   }   
   
   /// Play sequence
   public void Play(Sequence sequence) {
      if (sequence != null) { 
         // Each call starts a separate coroutine, so calling Play twice runs the sequence twice at
         // the same time.
         StartCoroutine(sequence.Play());
      }
   }   
   
   
   /// get sequence by name
   private Sequence GetSequenceByName(string seqName) {
      // Linear search: when names repeat the first match wins, and when nothing matches it returns
      // null, which Play then ignores.
      foreach (Sequence seq in this.sequenceArray) {
         if (seq.name == seqName) {
            return seq; 
         }
      }
      return null;
   }
}
