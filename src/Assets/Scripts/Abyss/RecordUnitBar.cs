/*
 * Fills one row of the ranking list with texts. When the row is clicked, it turns the row's slot
 * id into a list-wide record index and passes it on through two static fields on
 * COAbyssRankingList.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordUnitBar : MonoBehaviour
{
    public int id;

    [SerializeField]
    private GameObject rankStr;
    [SerializeField]
    private GameObject lvAndNameStr;
    [SerializeField]
    private GameObject stageStr;
    [SerializeField]
    private GameObject timeStr;
    [SerializeField]
    private GameObject shareIcon;

    public void WriteTexts(string rank, string lvAndName, string stage, string time, bool shareable)
    {
        rankStr.GetComponent<Text>().text = rank;
        lvAndNameStr.GetComponent<Text>().text = lvAndName;
        stageStr.GetComponent<Text>().text = stage;
        timeStr.GetComponent<Text>().text = time;
        // Scale zero hides the share icon, but its GameObject stays active.
        shareIcon.transform.localScale = shareable ? Vector3.one : Vector3.zero;
    }

    // button on the row: open the detail of this record
    public void ChooseRecord()
    {
        // An empty rank text marks a row with no record, so clicking it selects nothing.
        if (rankStr.GetComponent<Text>().text == "")
        {
            return;
        }
        // id is the row's slot on the current page. With pageId 2, a page size of 10 in
        // maxAbyssRankingRecordShowCount and id 3, the chosen record is (2-1)*10+3 = 13.
        COAbyssRankingList.currentChoosedRecordId = (COAbyssRankingList.pageId - 1) * GameSlot.maxAbyssRankingRecordShowCount + id;
        // The flag is set after the id is written, so whatever acts on the flag already sees the
        // new id.
        COAbyssRankingList.readyToUpdateDetail = true;
    }
}
