using UnityEngine;

// Root of the "show_cards_anim_pf" prefab (TableWithCards.MoveAnimCompleted): plays its sprite animation once over a card,
// then sends AnimCompleted with its game_event_args and destroys itself.
public class AnimContainer : MonoBehaviour {

	public delegate void SendEvent(GameEventArgs gea);
	public event SendEvent AnimCompleted;

	public UISpriteAnimation anim;
	public GameEventArgs game_event_args = new GameEventArgs();

	void Start(){
		anim.Reset(0);
	}

	void Update(){
		if(!anim.isPlaying){
			if(AnimCompleted != null){
				AnimCompleted(game_event_args);
			}
			Destroy(gameObject);
		}
	}
}
