/*
 * Defines two packet records and a ProudNet marshaler that reads and writes them field by field.
 * ppv1 holds three ppcv1 records plus three scalar fields. Read and Write must walk the fields in
 * the same order, which is not the declaration order. If the two orders drift apart, the receiver
 * gets shifted values.
 */
using Nettention.Proud;
using LitJson;

public class ppcv1{
	public int cid;
	public short lev;
	public short ect;
	public byte stt;
	public int iect;
	public int ssq;
	public int cst;
	/// <summary>
	/// Always four entries; the marshaler writes no count, so both sides must agree on four.
	/// </summary>
	public int[] iid = new int[4];
}
public class ppv1{
	public int ps;
	public int ero;
	public string pu = string.Empty;
	/// <summary>
	/// The constructor fills all three slots, and the marshaler likewise assumes exactly three
	/// records.
	/// </summary>
	public ppcv1[] c = new ppcv1[3];
	public ppv1(){
		for( int i=0; i < 3; ++i ) {
			c[i] = new ppcv1();
		}
	}
}

public class ppmar : Nettention.Proud.Marshaler
{
	public ppmar(){}

	/// <summary>
	/// Stops at the first failed read and returns false, leaving data partly filled. The order is
	/// cid, cst, ect, iect, iid[0..3], lev, stt, ssq.
	/// </summary>
	public static bool Read( Message msg, out ppcv1 data )
	{
		data = new ppcv1();
		if( msg.Read( out data.cid ) == false ) return false;
		if( msg.Read( out data.cst ) == false ) return false;
		if( msg.Read( out data.ect ) == false ) return false;
		if( msg.Read( out data.iect ) == false ) return false;
		for( int i=0; i < 4; ++i ) {
			if( msg.Read( out data.iid[i] ) == false ) return false;
		}
		if( msg.Read( out data.lev ) == false ) return false;
		if( msg.Read( out data.stt ) == false ) return false;
		if( msg.Read( out data.ssq ) == false ) return false;
		return true;
	}
	public static void Write( Message msg, ppcv1 data )
	{
		msg.Write( data.cid );
		msg.Write( data.cst );
		msg.Write( data.ect );
		msg.Write( data.iect );
		for( int i=0; i < 4; ++i ) {
			msg.Write( data.iid[i] );
		}
		msg.Write( data.lev );
		msg.Write( data.stt );
		msg.Write( data.ssq );
	}

	/// <summary>
	/// Reads the three records first, then ero, pu and ps, mirroring Write below.
	/// </summary>
	public static bool Read( Message msg, out ppv1 data )
	{
		data = new ppv1();
		for( int i = 0; i < 3; ++i ) {
			if( Read( msg, out data.c[i] ) == false ) return false;
		}
		if( msg.Read( out data.ero ) == false ) return false;
		if( msg.Read( out data.pu ) == false ) return false;
		if( msg.Read( out data.ps ) == false ) return false;
		return true;
	}
	public static void Write( Message msg, ppv1 data )
	{
		for( int i = 0; i < 3; ++i ) {
			Write( msg, data.c[i] );
		}
		msg.Write( data.ero );
		msg.Write( data.pu );
		msg.Write( data.ps );
	}
}
