/*
 * Builds a car configuration from a parsed JSON object: a grade ID, exterior and interior colour
 * codes, and exterior and interior part ID arrays. Each of the three codes is required, and the
 * first one that is missing or empty makes Parse log an error and return null. The part lists are
 * optional and drop any entries whose text is empty.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 車種設定
/// </summary>
public class CarSetting
{
    public string gradeId;
    public string eColorCd;
    public string iColorCd;
    public string[] eParts;
    public string[] iParts;

    public static CarSetting Parse(Dictionary<string, object> jsonObj)
    {
        if (jsonObj == null)
        {
            return null;
        }

        // Fields are checked in order, so only the first missing code is reported in the log.
        CarSetting carSetting = new CarSetting();

        carSetting.gradeId = MiniJsonHelper.GetAsString(jsonObj, "gradeId");
        if (string.IsNullOrEmpty(carSetting.gradeId))
        {
            DebugView.Error("車種設定 パースエラー:グレードIDがありません");
            return null;
        }
        
        carSetting.eColorCd = MiniJsonHelper.GetAsString(jsonObj, "eColorCd");
        if (string.IsNullOrEmpty(carSetting.eColorCd))
        {
            DebugView.Error("車種設定 パースエラー:外装カラーコードがありません");
            return null;

        }
        carSetting.iColorCd = MiniJsonHelper.GetAsString(jsonObj, "iColorCd");
        if (string.IsNullOrEmpty(carSetting.iColorCd))
        {
            DebugView.Error("車種設定 パースエラー:内装カラーコードがありません");
            return null;
        }

        List<object> ePartsList = MiniJsonHelper.GetAsList(jsonObj, "ePartsIds");
        List<string> ePartsIds = new List<string>();
        // A missing "ePartsIds" list still gives eParts an empty array. For example, the list
        // ["A", "", "B"] becomes ["A", "B"].
        if (ePartsList != null)
        {
            foreach (object obj in ePartsList)
            {
                string name = obj.ToString();
                if (string.IsNullOrEmpty(name)) continue;
                ePartsIds.Add(name);
            }
        }
        carSetting.eParts = ePartsIds.ToArray();

        List<object> iPartsList = MiniJsonHelper.GetAsList(jsonObj, "iPartsIds");
        List<string> iPartsIds = new List<string>();
        if (iPartsList != null)
        {
            foreach (object obj in iPartsList)
            {
                string name = obj.ToString();
                if (string.IsNullOrEmpty(name)) continue;
                iPartsIds.Add(name);
            }
            // Assigned only inside this branch, so iParts stays null when "iPartsIds" is absent,
            // unlike eParts.
            carSetting.iParts = iPartsIds.ToArray();
        }
       

        return carSetting;
    }
}
