/// <summary>
/// The body parts that a skin gives images for, numbered as AxisMap's part ids. The hierarchy has
/// no tail of its own, so the tail stands for the body it is drawn with.
/// </summary>
public enum PartNum {
	Body = AxisMap.Body,
	Tail = AxisMap.Body,
	Head = AxisMap.Head,
	RightHumerus = AxisMap.RightUpperArm,
	RightUlna = AxisMap.RightForeArm,
	LeftHumerus = AxisMap.LeftUpperArm,
	LeftUlna = AxisMap.LeftForeArm,
	RightFemur = AxisMap.RightThigh,
	RightFibula = AxisMap.RightCalf,
	LeftFemur = AxisMap.LeftThigh,
	LeftFibula = AxisMap.LeftCalf
}
