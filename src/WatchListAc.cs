/// <summary>
/// Plain data record for one watched aircraft and its last contact.
/// </summary>
public class WatchListAc
{
    public string FavIcao;
    public string LastCallsign;
    public string AcType;
    public string AcDbFlag;
    public string Registration;
    public int last_contact;
}
