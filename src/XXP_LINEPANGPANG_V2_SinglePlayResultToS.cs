/*
 * Carries a user number, a score and a play count, and converts them to and from a binary stream.
 * Save and Load walk the fields in the same order, userNo then score then playCount, and GetLength
 * sums the sizes of that same sequence. A field added to one of the three methods must be added to
 * the other two at the same position. bSubMessageFlag toggles the leading message identifier in
 * all three.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

/// <summary>
/// XXP_LINEPANGPANG_V2_SinglePlayResultToS
/// </summary>
public sealed class XXP_LINEPANGPANG_V2_SinglePlayResultToS : XDR.IMessage {
	public const int nMsgID = 113964010;
	
    private bool bSubMessageFlag;
	//using or not.
	
	public long userNo;
	public uint score;
	public uint playCount;

	public XXP_LINEPANGPANG_V2_SinglePlayResultToS() {
		bSubMessageFlag = false;
	}

    public override int GetID()
    {
        return nMsgID;
    }

    public override string GetName()
    {
        return "XXP_LINEPANGPANG_V2_SinglePlayResultToS";
    }

	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag)
			nLength += Serializer.GetIntLength(nMsgID);
		nLength += Serializer.GetLongLength(userNo);
		nLength += Serializer.GetUIntLength(score);
		nLength += Serializer.GetUIntLength(playCount);
		return nLength;
	}

	public override void Save(BinaryWriter stream) {
		if (!bSubMessageFlag)
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		Serializer.SaveLong(stream, userNo);
		Serializer.SaveUInt(stream, score);
		Serializer.SaveUInt(stream, playCount);
	}
	
	public override void Load(BinaryReader stream) {
		int chk;
		
		if (!bSubMessageFlag)
		{
			// The identifier is read as a big-endian int and converted back to host order before
			// it is compared with nMsgID.
			chk = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (chk != nMsgID)
				throw new XDRException("XXP_LINEPANGPANG_V2_SinglePlayResultToS.Load() - Invalid message identifier");
		}
		userNo = Serializer.LoadLong(stream);
		score = Serializer.LoadUInt(stream);
		playCount = Serializer.LoadUInt(stream);
	}

    public override void SetSubMessageFlag(bool bSubMessageFlag)
    {
        this.bSubMessageFlag = bSubMessageFlag;
    }

    public override bool GetSubMessageFlag()
    {
        return bSubMessageFlag;
    }
}
