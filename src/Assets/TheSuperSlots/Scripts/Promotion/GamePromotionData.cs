// One game of the cross-promotion, as the cross-promotion answer gives it: {game_name, text}.
public class GamePromotionData {

	public string Id;
	public string Text;

	public GamePromotionData(string id, string text) {
		Id = id;
		Text = text;
	}
}
