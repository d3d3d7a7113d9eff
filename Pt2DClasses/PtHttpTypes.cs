//-----------------------------------------------------------------------------
//
//  PtHttpTypes.cs
//
//			requests and answers of the HttpInterface (PtHttpServer)
//
//-----------------------------------------------------------------------------

using System;

namespace Pt2DClasses
{
   public enum HttpActionType
   {
      Action_None,
      Action_SingleMeasurement,
      Action_SetRunMode,
      Action_SetVariable,
      Action_GetVariable,
      Action_EvalExpression
   }

   public enum HttpRunMode
   {
      RunMode_Setup,
      RunMode_Measure,
      RunMode_Live
   }

   public enum HttpVarType
   {
      VarType_Empty,
      VarType_Value,
      VarType_String
   }

   /// <summary>
   /// One request for the engine. The kind of a variable is carried by the constructor used: a
   /// value sets VarType_Value, a text VarType_String.
   /// </summary>
   public class HttpActionArgs : EventArgs
   {
      public HttpActionArgs(HttpActionType action)
      {
         Action = action;
         Name = "";
         Text = "";
      }
      public HttpActionArgs(HttpActionType action, HttpRunMode runMode) : this(action)
      {
         RunMode = runMode;
      }
      public HttpActionArgs(HttpActionType action, string name, double value) : this(action)
      {
         Name = name;
         Value = value;
         Type = HttpVarType.VarType_Value;
      }
      public HttpActionArgs(HttpActionType action, string name, string text) : this(action)
      {
         Name = name;
         Text = text;
         Type = HttpVarType.VarType_String;
      }
      public HttpActionArgs(HttpActionType action, string name, HttpVarType type) : this(action)
      {
         Name = name;
         Type = type;
      }
      public HttpActionArgs(HttpActionType action, string text) : this(action)
      {
         Text = text;
      }
      public HttpActionType Action { get; private set; }
      public HttpRunMode RunMode { get; private set; }
      public HttpVarType Type { get; private set; }
      public string Name { get; private set; }
      public double Value { get; private set; }
      public string Text { get; private set; }
   }

   /// <summary>
   /// The answer to a request: Error 0 when it was carried out, and a value or a text when it
   /// returns one. Public with a parameterless constructor, as XmlSerializer needs.
   /// </summary>
   public class HttpActionResult
   {
      public HttpActionResult()
      {
         Text = "";
      }
      public HttpActionResult(bool done) : this()
      {
         Error = done ? 0 : 1;
      }
      public HttpActionResult(double value) : this()
      {
         Type = HttpVarType.VarType_Value;
         Value = value;
      }
      public HttpActionResult(string text) : this()
      {
         Type = HttpVarType.VarType_String;
         Text = text;
      }
      public int Error { get; set; }
      public HttpVarType Type { get; set; }
      public double Value { get; set; }
      public string Text { get; set; }
   }

   /// <summary>The results of the last measurement, as the HTTP interface sends them.</summary>
   public class HttpResultArgs
   {
      public string ppName = "";
      public int result;
      public ResultItem[] resultList;
   }

   /// <summary>One result item of HttpResultArgs.</summary>
   public class ResultItem
   {
      public string name;
      public string text;
      public string comment;
      public int attr;
      public int param1;
      public int param2;
      public int param3;
      public int param4;
      public double userval1;
      public double userval2;
   }
}
