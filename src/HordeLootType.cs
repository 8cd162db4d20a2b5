/// <summary>
/// Config holder for a named loot type: its ordered loot stages.
/// </summary>
public class HordeLootType {
	
	public LootStage[] loot;
	
	public HordeLootType(){
	}
}
