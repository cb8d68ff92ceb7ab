/*
 * Lists four info message kinds, with None as the zero default.
 */
using UnityEngine;

public enum InfoMsgType
{
    None,
    NoInternetMsg,
    InvalidCodeMsg,
    ThxSurvey
}
