/*
 * Plain data for one mission; the first constructor sets completed and finalized and leaves number
 * and tech null, while the second sets number and tech and leaves every flag false.
 */
using UnityEngine;

public class Mission{
  public int missionID;
  public string name;
  public string number;
  public int tileID;
  public bool completed;
  public bool available;
  public bool finalized;
  public bool upgradesShown;
  public string description;
  public System.Collections.Generic.List<string> tech;

  public Mission(int m, string n, int t, bool c = false, bool f = false, string d = ""){
    missionID = m;
    name = n;
    tileID = t;
    completed = c;
    finalized = f;
    description = d;
  }

  public Mission(int m, string n, string num, int t, string d, System.Collections.Generic.List<string> te){
    missionID = m;
    name = n;
    tileID = t;
    number = num;
    description = d;
    tech = te;
  }
}
