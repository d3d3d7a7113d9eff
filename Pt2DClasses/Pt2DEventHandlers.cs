namespace Pt2DClasses
{
   /// <summary>Raised by Pt2DForm when the engine reports the results of a measurement.</summary>
   public delegate void MeasureRdyEventHandler(object sender, ResultEventArgs e);

   /// <summary>Raised by Pt2DForm for the engine's application messages.</summary>
   public delegate void ApplicationInfoEventHandler(object sender, ApplicationInfoEventArgs e);

   /// <summary>Raised once by Pt2DForm when the engine is up.</summary>
   public delegate void AfterInitEventHandler(object sender, AfterInitEventArgs e);

   /// <summary>Raised by the HTTP interface for a request that the engine must carry out.</summary>
   public delegate HttpActionResult HttpActionEventHandler(object sender, HttpActionArgs e);
}
