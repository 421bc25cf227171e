/*
 * Sets id "s3" and reports machine name "Pirate" and version "2" over SlotEngine.
 */
using System;
namespace DALROVAN.Data
{
	public class PirateSlotEngine : SlotEngine
	{

	    public PirateSlotEngine () : base()
        {         
		    _id = "s3";
		}
		
		public override string MachineName
		{
			get { return "Pirate" ; }
		}
		
		public override string Version
		{
			get { return "2" ; }
		}
    }
}
