/*
 * Holds one dialog: a type string plus its characters and discussion entries, both lists starting
 * empty rather than null.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogData
{
    public string type;
    public List<CharacterData> characterList;
    public List<DiscussionData> discussionList;

    public DialogData() 
    {
        characterList = new List<CharacterData>();
        discussionList = new List<DiscussionData>();
    }
}
