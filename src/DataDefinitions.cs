/*
 * Plain data records filled from CSV rows. Each one carries the string id from the row's first
 * column, and the mission, level-selector, star and story records add the remaining columns as
 * typed fields; StoryData sorts by sequenceNo so a scene's lines can be put in order.
 */
using UnityEngine;

public class DataDefinitions : MonoBehaviour {	
}

public class DefinitionsOga
{
    public string id;
}

public class MissionData : DefinitionsOga
{
    public Mission_Type missionType;
    public int value;
    public string condition;
    public string description;
    public string icon;

    public MissionData(string id, Mission_Type missionType, int value, string condition, string description, string icon)
    {
        this.id = id;
        this.missionType = missionType;
        this.value = value;
        this.condition = condition;
        this.description = description;
        // Trim removes spaces and a trailing carriage return. icon is the last CSV column, and
        // rows split on newline alone keep that return.
        this.icon = icon.Trim();
    }
    
    /// <summary>
    /// description and icon are left out; MissionSelectorData.ToString likewise leaves out
    /// unlocked.
    /// </summary>
    public override string ToString()
    {
        return "ID: " + id + "\nMission Type: " + missionType + "\nValue: " + value
        + "\nCondition: " + condition; 
    }
}

public class MissionSelectorData : DefinitionsOga
{
    public string mission1;
    public string mission2;
    public string mission3;
    public string mission4;
    public int enemyCount;
    public Enemy_Type enemyType;
    public bool unlocked;

    
    public MissionSelectorData(string id, string mission1, string mission2, string mission3, string mission4, int enemyCount, Enemy_Type enemyType, bool unlocked)
    {
        this.id = id;
        this.mission1 = mission1;
        this.mission2 = mission2;
        this.mission3 = mission3;
        this.mission4 = mission4;
        this.enemyCount = enemyCount;
        this.enemyType = enemyType;
        this.unlocked = unlocked;
    }
    
    public override string ToString()
    {
        return "ID: " + id + "\nMission 1: " + mission1 + "\nMission 2: " + mission2
            + "\nMission 3: " + mission3 + "\nMission 4: " + mission4 + "\nEnemy Count: "
            + enemyCount + "\nEnemy Type: " + enemyType;
    }
}

public class StarData : DefinitionsOga
{
    public int star1;
    public int star2;
    public int star3;

    /// <summary>
    /// star1 to star3 are stored as given; nothing here checks their order.
    /// </summary>
    public StarData(string id, int star1, int star2, int star3)
    {
        this.id = id;
        this.star1 = star1;
        this.star2 = star2;
        this.star3 = star3;
        
    }    
}

public class StoryData : DefinitionsOga, System.IComparable
{
    public int sequenceNo;
    public string displayName;
    public string dialog;
    public string speakerIcon;

    public StoryData(string id, int sequenceNo, string displayName, string speakerIcon, string dialog)
    {
        this.id = id;
        this.sequenceNo = sequenceNo;
        this.displayName = displayName;
        this.speakerIcon = speakerIcon;
        this.dialog = dialog;      
    }

    #region IComparable implementation

    /// <summary>
    /// Orders by sequenceNo so List.Sort puts dialog lines in order; for example, 4, 1, 2 sorts to
    /// 1, 2, 4. Any other object logs an error and compares as smaller, without throwing.
    /// </summary>
    public int CompareTo (object s)
    {
        if(s is StoryData){
            StoryData sD = s as StoryData;
            return sequenceNo.CompareTo(sD.sequenceNo);
        } else {
            UnityEngine.Debug.LogError("Uh oh, object is NOT of type story Data");
            return -1;
        }
        
    }

    #endregion

 
}
