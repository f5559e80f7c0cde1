/*
 * Draws one immediate-mode button chosen by menuMode: Play starts the first SequencePlayer found
 * in the scene, and Restart reloads the scene at build index 0.
 */
using UnityEngine;

public class Menu : MonoBehaviour {


   public MenuMode menuMode;


   void OnGUI() {
      Vector2 buttonSize = new Vector2(130, 30);
      switch (this.menuMode) {
         case MenuMode.Play:
            // The rect is centred horizontally and centred vertically on y = 73; with a height of
            // 30 its top edge sits at 58.
            if (GUI.Button(new Rect((Screen.width - buttonSize.x)/2, 73 - buttonSize.y/2, buttonSize.x, buttonSize.y), "Play")) {
               SequencePlayer seqPlayer = FindObjectOfType(typeof(SequencePlayer)) as SequencePlayer;
               if (seqPlayer != null) { seqPlayer.Play(); }
            }         
            break;
         case MenuMode.Restart:
            if (GUI.Button(new Rect((Screen.width - buttonSize.x)/2, 73 - buttonSize.y/2, buttonSize.x, buttonSize.y), "Restart")) {
               Application.LoadLevel(0);
            }
            break;
      }   
   }
}
