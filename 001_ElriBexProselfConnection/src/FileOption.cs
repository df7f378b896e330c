/*
 * Bit flags choosing items, collections or both; ALL equals ITEM | COLLECTION.
 */
using System;

namespace ElriBex.Proself.Connection {
	
	[Flags]
	public enum FileOption : int {

		ITEM = 0x01,
		COLLECTION = 0x02, 
		ALL =  0x03
	}


}
