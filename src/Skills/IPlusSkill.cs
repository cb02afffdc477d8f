namespace Skills
{
	//The judge's slots that ObstaclePlus and RecoveryPlus hook themselves into
	interface IPlusSkill
	{
		ObstaclePlus obstacle { get; set; }
		RecoveryPlus recovery { get; set; }
	}
}
