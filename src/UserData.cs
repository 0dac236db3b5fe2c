/*
 * Serializable score records, each a username and an integer score, plus a wrapper holding three
 * lists of them.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class ListUserData
{
    #region Public
    public List<UserData> Data;
    public List<UserData> DataMedium;
    public List<UserData> DataEasy;
    #endregion

}

[Serializable]
public class UserData
{

    #region Public
    public string Username;
    public int Score;
    #endregion

}
