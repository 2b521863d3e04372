namespace FenteVo.Controller.Configuration
{
	/// <summary>
	/// Values are fixed codes from zero to 0x21 with no gaps; Undefined is zero, so an unset
	/// operation reads as Undefined. The names after AnalogProtUsed are second names of codes.
	/// </summary>
	public enum VisibilityInputOperation
	{
		Undefined = 0,
		AlwaysFalse = 1,
		ParamEqualConstant = 2,
		ParamGreaterConstant = 3,
		ParamLessConstant = 4,
		ParamAnd = 5,
		ParamIsBitSet = 6,
		ParamIsStringSet = 7,
		ParamEqualsParam = 8,
		ParamGreaterParam = 9,
		ParamLessParam = 10,
		ParamEqualsValue = 11,
		ParamGreaterValue = 12,
		ParamLessValue = 13,
		/// <summary>
		/// The numbering continues in hexadecimal here: 0xe is 14, straight after ParamLessValue at
		/// 13.
		/// </summary>
		CfgParamEqualTo = 0xe,
		CfgParamGreaterThan = 0xf,
		CfgParamLessThan = 0x10,
		ValueEqualTo = 0x11,
		ValueGreaterThan = 0x12,
		ValueLessThan = 0x13,
		ValueAnd = 0x14,
		ValueIsBitSet = 0x15,
		ValueIsStringSet = 0x16,
		ValueEqualValue = 0x17,
		ValueGreaterValue = 0x18,
		ValueLessValue = 0x19,
		LbiIsConfigured = 0x1a,
		LboIsConfigured = 0x1b,
		LaiIsConfigured = 0x1c,
		ModuleIsConfigured = 0x1d,
		ModuleIsConnected = 0x1e,
		FunctionIsHidden = 0x1f,
		PhysAinUsed = 0x20,
		AnalogProtUsed = 0x21,

		// The names the program's visibility evaluation uses for the codes above.
		ParameterIsEqual = ParamEqualConstant,
		ParameterIsGreater = ParamGreaterConstant,
		ParameterIsLower = ParamLessConstant,
		BitmaskOfParameterIsSet = ParamAnd,
		BitOfParameterIsSet = ParamIsBitSet,
		WildcardParameterIsLinked = ParamIsStringSet,
		ParameterIsEqualToParameter = ParamEqualsParam,
		ParameterIsGreaterThanParameter = ParamGreaterParam,
		ParameterIsLowerThanParameter = ParamLessParam,
		ParameterIsEqualToValue = ParamEqualsValue,
		ParameterIsGreaterThanValue = ParamGreaterValue,
		ParameterIsLowerThanValue = ParamLessValue,
		ValueIsEqual = ValueEqualTo,
		ValueIsGreater = ValueGreaterThan,
		ValueIsLower = ValueLessThan,
		BitmaskOfValueIsSet = ValueAnd,
		BitOfValueIsSet = ValueIsBitSet,
		ValueIsNotEmpty = ValueIsStringSet,
		ValueIsEqualToValue = ValueEqualValue,
		ValueIsGreaterThanValue = ValueGreaterValue,
		ValueIsLowerThanValue = ValueLessValue,
		SelectedModuleType = ModuleIsConnected
	}
}
