/*
 * Holds a response's status and error strings plus named string parameters. Both constructors
 * create an empty parameter dictionary, so parameters is not null after construction, while the
 * parameterless one leaves status and error null.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResponseData 
{
    public string status;				
    public string error;                
    public Dictionary< string, string > parameters;            

    public ResponseData()
    {
        parameters = new Dictionary<string, string>();
    }

    public ResponseData(string _status, string _error)
    {
        status = _status;
        error = _error;
        parameters = new Dictionary<string, string>();
    }
}
