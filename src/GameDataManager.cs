using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads the CSV tables once at start-up and builds the next/previous links between the levels of a
/// stage.
/// </summary>
public class GameDataManager : MonoBehaviour {

    public static GameDataManager Instance;
        
    public Dictionary<string, MissionSelectorData> missionSelector = new Dictionary<string, MissionSelectorData>();   
    public Dictionary<string, MissionData> missionData = new Dictionary<string, MissionData>();    
    public Dictionary<string, StarData> starData = new Dictionary<string, StarData>();
    public Dictionary<string, List<StoryData>> storyData = new Dictionary<string, List<StoryData>>();
	// Use this for initialization    
    
    void Awake() {
        Instance = this;
    }

    void Start()
    {
        StartCoroutine(parseAllCSV());
    }

    /// <summary>
    /// Each table skips its header row and any row with at most one column, which covers blank
    /// lines. A yield separates each of the first tables so parsing is spread across frames.
    /// </summary>
    IEnumerator parseAllCSV(){

        TextAsset file = Resources.Load("missions") as TextAsset;        
        string[] rows = file.text.Split('\n');
        for (int i = 1; i < rows.Length; i++) {
            string[] columns = rows[i].Split(',');
            if(columns.Length <= 1 ) { continue; }
            string id = columns[0];
            
            // Fails with an exception on an unknown mission type or a value that is not a number.
            // A duplicate id replaces the earlier row.
            missionData[id] = new MissionData(id,(Mission_Type)System.Enum.Parse(typeof(Mission_Type),columns[1]),int.Parse(columns[2]),columns[3],columns[4],columns[5]);
        }
        
        yield return null;     
        
        file =  Resources.Load("missionSelector") as TextAsset;        
        rows = file.text.Split('\n');
        for (int i = 1; i < rows.Length; i++) {
            string[] columns = rows[i].Split(',');
            if(columns.Length <= 1 ) { continue; }
            string id = columns[0];
            
            missionSelector[id] = new MissionSelectorData(id,columns[1],columns[2],columns[3],columns[4],int.Parse(columns[5]),
                (Enemy_Type)System.Enum.Parse(typeof(Enemy_Type),columns[6]),bool.Parse(columns[7]));
        }
        
        yield return null;    
        
        
        
        file =  Resources.Load("stars") as TextAsset;        
        rows = file.text.Split('\n');
        for (int i = 1; i < rows.Length; i++) {
            string[] columns = rows[i].Split(',');
            if(columns.Length <= 1 ) { continue; }
            
            string id = columns[0];
            
            starData[id] = new StarData(id,int.Parse(columns[1]), int.Parse(columns[2]),int.Parse(columns[3]));
        }
        
        file = Resources.Load("story") as TextAsset;
        rows = file.text.Split('\n');
        // A row is split on '"' first so commas inside quoted dialog are not treated as columns.
        for (int i = 1; i < rows.Length; i++) {
            // A dialog that runs over several lines leaves its quote open: the lines that follow
            // are joined back onto the row until the quote closes.
            string row = rows[i];
            while (row.Split('"').Length % 2 == 0 && i + 1 < rows.Length) row += "\n" + rows[++i];
            //this is create a copy of the string if it has a ", there could be passages        
            string[] quoteSplit = row.Split('"');
            //0 index is the first string until the start of the " char
            string dialog = string.Empty;
            //sample row looks like this : 
            //3_S_1,4,Sharon,S_Sharon,"Markus! Did you see that? 
            //We think it may be some sort of time loop, but we're not exactly sure yet. "
            //notice the dialog has a new line: both lines were joined into one row above, so the
            //dialog keeps its line break
            string[] columns = row.Split(',');
            //quotes can be more than 2, but  given our presumption of how 
            //speech can be broken up, the max will be 2
            if(quoteSplit.Length >= 2){                
                // Only the text between the first pair of quotes is kept as dialog. The columns
                // then come from the text before the opening quote.
                dialog = quoteSplit[1];
                columns = quoteSplit[0].Split(',');
            }            
            if(columns.Length <= 1 ) { continue; }
            string id = columns[0];                
            // Rows with the same id collect into one list, one list for each conversation.
            if(storyData.ContainsKey(id)){
                storyData[id].Add(new StoryData(
                id, int.Parse(columns[1]
                ),columns[2], columns[3],
                string.IsNullOrEmpty(dialog) ? columns[4] : dialog));
            } else {
                storyData.Add(id,new List<StoryData>(){ new StoryData(
                    id, int.Parse(columns[1]),columns[2], columns[3],
                string.IsNullOrEmpty(dialog) ? columns[4] : dialog)});
            }
            
        }

        // Puts each conversation in sequenceNo order, whatever order the rows appear in the file.
        foreach (var kvp in storyData) {
            kvp.Value.Sort();
        }
        
        Debug.Log("Loaded in, No worries!");     
    }

    /// <summary>
    /// Links every level of the stage in a chain. The first level has no previous level and the
    /// last has no next.
    /// </summary>
    public void loadLevels(string stageName) {
        Debug.Log(stageName);
        // Dictionary order is not guaranteed, so the chain follows the order in which the levels
        // are enumerated, not their numbers.
        List <string> levels =  GetLevelsForStage(stageName);
        Debug.Log(levels.Count);
        
        for(int i = 0; i < levels.Count;i++) {            
            if(i + 1 < levels.Count) {
                PersistantObj.Instance.nextLevels[levels[i]] = levels[i+1];
            }
            else {            
                PersistantObj.Instance.nextLevels[levels[i]] = null;
            }
        }
        for(int i = levels.Count -1; i >= 0;i--) {
            if(i -1 >= 0) {                
                PersistantObj.Instance.previousLevels[levels[i]] = levels[i-1];
            } else {
                PersistantObj.Instance.previousLevels[levels[i]] = null;
            }
        }
    }
    
    public List <string> GetLevelsForStage(string stageName) {
        List<string> levels =  new List<string>();
        foreach (MissionSelectorData m in missionSelector.Values){
            // This is a substring test that is case-sensitive. Callers pass a lower-case name, so
            // only ids that contain that exact lower-case text match.
            if(m.id.Contains(stageName)){
                levels.Add(m.id);
            }
        }
        return levels;
    }
    
    void OnDestroy (){
        Instance = null;
    }
}
