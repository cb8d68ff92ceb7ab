/*
 * Lists pipe shapes, with None first so an unset value means no pipe.
 */
using UnityEngine;

public enum PipeType { None, PipeI, PipeV, PipeT, PipeX, PipeII, PipeCC };
