// The ways an objective can fail; Fail is any other failure
public enum enumErrorMessageType
{
	Fail,
	Crash,
	OffRoad,
	Offence,
	Buoy,
	TimeOut,
	Accident
}
