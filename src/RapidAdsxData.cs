/*
 * A serializable model of an aircraft list reply: RapidAdsxData wraps an array of ac records, one
 * per aircraft. Position, speed and several altitudes are strings, while other fields are longs,
 * so numeric text needs parsing before use.
 */
using System;
using Debug = UnityEngine.Debug;


[Serializable]
public class RapidAdsxData 
{
    // all aircraft in this data set
    public ac[] ac;
}

[Serializable]
public class ac
{
    public string postime;
    public string icao;
    public string reg;
    public string type;
    public long wtc;
    public string spd;
    public long altt;
    public string alt;
    public string galt;
    public string talt;
    public string lat;
    public string lon;
    public long vsit;
    public string vsi;
    public long trkh;
    public long ttrk;
    public string trak;
    public string sqk;
    public string call;
    public long gnd;
    public long trt;
    public long pos;
    public long mlat;
    public long tisb;
    public long sat;
    public string opicao;
    public string cou;
    public long mil;
    public long interested;
    public string dst;
    public string from;
    public string to;
}
