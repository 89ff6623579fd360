namespace Paratext.ScriptureBurrito.Metadata
{
	#region Enums

	public sealed class CountryCode : PtxUtils.EnumType
	{
		/// <summary>
		/// The class is sealed, and this public parameterless constructor is its only constructor.
		/// Because it is public, callers can create instances with new CountryCode(). Such an
		/// instance holds no code of its own. The usable values are the static fields in this
		/// class, each created once when the class is first initialized and never reassigned, since
		/// they are read-only. Removing this constructor or making it non-public would break any
		/// code that creates an instance of the class.
		/// </summary>
		public CountryCode() { }
		/// <summary>
		/// Andorra
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Andorra = new EnumWrapper<CountryCode>("AD");
		/// <summary>
		/// United Arab Emirates (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UnitedArabEmirates = new EnumWrapper<CountryCode>("AE");
		/// <summary>
		/// Afghanistan
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Afghanistan = new EnumWrapper<CountryCode>("AF");
		/// <summary>
		/// Antigua and Barbuda
		/// </summary>
		public static readonly EnumWrapper<CountryCode> AntiguaAndBarbuda = new EnumWrapper<CountryCode>("AG");
		/// <summary>
		/// Anguilla
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Anguilla = new EnumWrapper<CountryCode>("AI");
		/// <summary>
		/// Albania
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Albania = new EnumWrapper<CountryCode>("AL");
		/// <summary>
		/// Armenia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Armenia = new EnumWrapper<CountryCode>("AM");
		/// <summary>
		/// Angola
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Angola = new EnumWrapper<CountryCode>("AO");
		/// <summary>
		/// Antarctica
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Antarctica = new EnumWrapper<CountryCode>("AQ");
		/// <summary>
		/// Argentina
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Argentina = new EnumWrapper<CountryCode>("AR");
		/// <summary>
		/// American Samoa
		/// </summary>
		public static readonly EnumWrapper<CountryCode> AmericanSamoa = new EnumWrapper<CountryCode>("AS");
		/// <summary>
		/// Austria
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Austria = new EnumWrapper<CountryCode>("AT");
		/// <summary>
		/// Australia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Australia = new EnumWrapper<CountryCode>("AU");
		/// <summary>
		/// Aruba
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Aruba = new EnumWrapper<CountryCode>("AW");
		/// <summary>
		/// Åland Islands
		/// </summary>
		public static readonly EnumWrapper<CountryCode> AlandIslands = new EnumWrapper<CountryCode>("AX");
		/// <summary>
		/// Azerbaijan
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Azerbaijan = new EnumWrapper<CountryCode>("AZ");
		/// <summary>
		/// Bosnia and Herzegovina
		/// </summary>
		public static readonly EnumWrapper<CountryCode> BosniaAndHerzegovina = new EnumWrapper<CountryCode>("BA");
		/// <summary>
		/// Barbados
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Barbados = new EnumWrapper<CountryCode>("BB");
		/// <summary>
		/// Bangladesh
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Bangladesh = new EnumWrapper<CountryCode>("BD");
		/// <summary>
		/// Belgium
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Belgium = new EnumWrapper<CountryCode>("BE");
		/// <summary>
		/// Burkina Faso
		/// </summary>
		public static readonly EnumWrapper<CountryCode> BurkinaFaso = new EnumWrapper<CountryCode>("BF");
		/// <summary>
		/// Bulgaria
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Bulgaria = new EnumWrapper<CountryCode>("BG");
		/// <summary>
		/// Bahrain
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Bahrain = new EnumWrapper<CountryCode>("BH");
		/// <summary>
		/// Burundi
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Burundi = new EnumWrapper<CountryCode>("BI");
		/// <summary>
		/// Benin
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Benin = new EnumWrapper<CountryCode>("BJ");
		/// <summary>
		/// Saint Barthélemy
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SaintBarthelemy = new EnumWrapper<CountryCode>("BL");
		/// <summary>
		/// Bermuda
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Bermuda = new EnumWrapper<CountryCode>("BM");
		/// <summary>
		/// Brunei Darussalam
		/// </summary>
		public static readonly EnumWrapper<CountryCode> BruneiDarussalam = new EnumWrapper<CountryCode>("BN");
		/// <summary>
		/// Bolivia (Plurinational State of)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> BoliviaPlurinational = new EnumWrapper<CountryCode>("BO");
		/// <summary>
		/// Bonaire, Sint Eustatius and Saba
		/// </summary>
		public static readonly EnumWrapper<CountryCode> BonaireSintEustatiusAndSaba = new EnumWrapper<CountryCode>("BQ");
		/// <summary>
		/// Brazil
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Brazil = new EnumWrapper<CountryCode>("BR");
		/// <summary>
		/// Bahamas
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Bahamas = new EnumWrapper<CountryCode>("BS");
		/// <summary>
		/// Bhutan
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Bhutan = new EnumWrapper<CountryCode>("BT");
		/// <summary>
		/// Bouvet Island
		/// </summary>
		public static readonly EnumWrapper<CountryCode> BouvetIsland = new EnumWrapper<CountryCode>("BV");
		/// <summary>
		/// Botswana
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Botswana = new EnumWrapper<CountryCode>("BW");
		/// <summary>
		/// Belarus
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Belarus = new EnumWrapper<CountryCode>("BY");
		/// <summary>
		/// Belize
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Belize = new EnumWrapper<CountryCode>("BZ");
		/// <summary>
		/// Canada
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Canada = new EnumWrapper<CountryCode>("CA");
		/// <summary>
		/// Cocos (Keeling) Islands (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> CocosIslands = new EnumWrapper<CountryCode>("CC");
		/// <summary>
		/// Congo (the Democratic Republic of the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> DemocracticRepublicOfCongo = new EnumWrapper<CountryCode>("CD");
		/// <summary>
		/// Central African Republic (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> CentralAfricanRepublic = new EnumWrapper<CountryCode>("CF");
		/// <summary>
		/// Congo (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Congo = new EnumWrapper<CountryCode>("CG");
		/// <summary>
		/// Switzerland
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Switzerland = new EnumWrapper<CountryCode>("CH");
		/// <summary>
		/// Côte d'Ivoire
		/// </summary>
		public static readonly EnumWrapper<CountryCode> CoteDIvoire = new EnumWrapper<CountryCode>("CI");
		/// <summary>
		/// Cook Islands (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> CookIslands = new EnumWrapper<CountryCode>("CK");
		/// <summary>
		/// Chile
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Chile = new EnumWrapper<CountryCode>("CL");
		/// <summary>
		/// Cameroon
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Cameroon = new EnumWrapper<CountryCode>("CM");
		/// <summary>
		/// China
		/// </summary>
		public static readonly EnumWrapper<CountryCode> China = new EnumWrapper<CountryCode>("CN");
		/// <summary>
		/// Colombia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Colombia = new EnumWrapper<CountryCode>("CO");
		/// <summary>
		/// Costa Rica
		/// </summary>
		public static readonly EnumWrapper<CountryCode> CostaRica = new EnumWrapper<CountryCode>("CR");
		/// <summary>
		/// Cuba
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Cuba = new EnumWrapper<CountryCode>("CU");
		/// <summary>
		/// Cabo Verde
		/// </summary>
		public static readonly EnumWrapper<CountryCode> CaboVerde = new EnumWrapper<CountryCode>("CV");
		/// <summary>
		/// Curaçao
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Curacao = new EnumWrapper<CountryCode>("CW");
		/// <summary>
		/// Christmas Island
		/// </summary>
		public static readonly EnumWrapper<CountryCode> ChristmasIsland = new EnumWrapper<CountryCode>("CX");
		/// <summary>
		/// Cyprus
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Cyprus = new EnumWrapper<CountryCode>("CY");
		/// <summary>
		/// Czechia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Czechia = new EnumWrapper<CountryCode>("CZ");
		/// <summary>
		/// Germany
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Germany = new EnumWrapper<CountryCode>("DE");
		/// <summary>
		/// Djibouti
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Djibouti = new EnumWrapper<CountryCode>("DJ");
		/// <summary>
		/// Denmark
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Denmark = new EnumWrapper<CountryCode>("DK");
		/// <summary>
		/// Dominica
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Dominica = new EnumWrapper<CountryCode>("DM");
		/// <summary>
		/// Dominican Republic (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> DominicanRepublic = new EnumWrapper<CountryCode>("DO");
		/// <summary>
		/// Algeria
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Algeria = new EnumWrapper<CountryCode>("DZ");
		/// <summary>
		/// Ecuador
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Ecuador = new EnumWrapper<CountryCode>("EC");
		/// <summary>
		/// Estonia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Estonia = new EnumWrapper<CountryCode>("EE");
		/// <summary>
		/// Egypt
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Egypt = new EnumWrapper<CountryCode>("EG");
		/// <summary>
		/// Western Sahara
		/// </summary>
		public static readonly EnumWrapper<CountryCode> WesternSahara = new EnumWrapper<CountryCode>("EH");
		/// <summary>
		/// Eritrea
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Eritrea = new EnumWrapper<CountryCode>("ER");
		/// <summary>
		/// Spain
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Spain = new EnumWrapper<CountryCode>("ES");
		/// <summary>
		/// Ethiopia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Ethiopia = new EnumWrapper<CountryCode>("ET");
		/// <summary>
		/// Finland
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Finland = new EnumWrapper<CountryCode>("FI");
		/// <summary>
		/// Fiji
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Fiji = new EnumWrapper<CountryCode>("FJ");
		/// <summary>
		/// Falkland Islands (the) [Malvinas]
		/// </summary>
		public static readonly EnumWrapper<CountryCode> FalklandIslands = new EnumWrapper<CountryCode>("FK");
		/// <summary>
		/// Micronesia (Federated States of)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> FederatedStatesOfMicronesia = new EnumWrapper<CountryCode>("FM");
		/// <summary>
		/// Faroe Islands (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> FaroeIslands = new EnumWrapper<CountryCode>("FO");
		/// <summary>
		/// France
		/// </summary>
		public static readonly EnumWrapper<CountryCode> France = new EnumWrapper<CountryCode>("FR");
		/// <summary>
		/// Gabon
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Gabon = new EnumWrapper<CountryCode>("GA");
		/// <summary>
		/// United Kingdom of Great Britain and Northern Ireland (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UnitedKingdomOfGreatBritainAndNorthernIreland = new EnumWrapper<CountryCode>("GB");
		/// <summary>
		/// Grenada
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Grenada = new EnumWrapper<CountryCode>("GD");
		/// <summary>
		/// Georgia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Georgia = new EnumWrapper<CountryCode>("GE");
		/// <summary>
		/// French Guiana
		/// </summary>
		public static readonly EnumWrapper<CountryCode> FrenchGuiana = new EnumWrapper<CountryCode>("GF");
		/// <summary>
		/// Guernsey
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Guernsey = new EnumWrapper<CountryCode>("GG");
		/// <summary>
		/// Ghana
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Ghana = new EnumWrapper<CountryCode>("GH");
		/// <summary>
		/// Gibraltar
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Gibraltar = new EnumWrapper<CountryCode>("GI");
		/// <summary>
		/// Greenland
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Greenland = new EnumWrapper<CountryCode>("GL");
		/// <summary>
		/// Gambia (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Gambia = new EnumWrapper<CountryCode>("GM");
		/// <summary>
		/// Guinea
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Guinea = new EnumWrapper<CountryCode>("GN");
		/// <summary>
		/// Guadeloupe
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Guadeloupe = new EnumWrapper<CountryCode>("GP");
		/// <summary>
		/// Equatorial Guinea
		/// </summary>
		public static readonly EnumWrapper<CountryCode> EquatorialGuinea = new EnumWrapper<CountryCode>("GQ");
		/// <summary>
		/// Greece
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Greece = new EnumWrapper<CountryCode>("GR");
		/// <summary>
		/// South Georgia and the South Sandwich Islands
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SouthGeorgiaAndTheSouthSandwichIslands = new EnumWrapper<CountryCode>("GS");
		/// <summary>
		/// Guatemala
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Guatemala = new EnumWrapper<CountryCode>("GT");
		/// <summary>
		/// Guam
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Guam = new EnumWrapper<CountryCode>("GU");
		/// <summary>
		/// Guinea-Bissau
		/// </summary>
		public static readonly EnumWrapper<CountryCode> GuineaBissau = new EnumWrapper<CountryCode>("GW");
		/// <summary>
		/// Guyana
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Guyana = new EnumWrapper<CountryCode>("GY");
		/// <summary>
		/// Hong Kong
		/// </summary>
		public static readonly EnumWrapper<CountryCode> HongKong = new EnumWrapper<CountryCode>("HK");
		/// <summary>
		/// Heard Island and McDonald Islands
		/// </summary>
		public static readonly EnumWrapper<CountryCode> HeardIslandAndMcDonaldIslands = new EnumWrapper<CountryCode>("HM");
		/// <summary>
		/// Honduras
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Honduras = new EnumWrapper<CountryCode>("HN");
		/// <summary>
		/// Croatia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Croatia = new EnumWrapper<CountryCode>("HR");
		/// <summary>
		/// Haiti
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Haiti = new EnumWrapper<CountryCode>("HT");
		/// <summary>
		/// Hungary
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Hungary = new EnumWrapper<CountryCode>("HU");
		/// <summary>
		/// Indonesia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Indonesia = new EnumWrapper<CountryCode>("ID");
		/// <summary>
		/// Ireland
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Ireland = new EnumWrapper<CountryCode>("IE");
		/// <summary>
		/// Israel
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Israel = new EnumWrapper<CountryCode>("IL");
		/// <summary>
		/// Isle of Man
		/// </summary>
		public static readonly EnumWrapper<CountryCode> IsleOfMan = new EnumWrapper<CountryCode>("IM");
		/// <summary>
		/// India
		/// </summary>
		public static readonly EnumWrapper<CountryCode> India = new EnumWrapper<CountryCode>("IN");
		/// <summary>
		/// British Indian Ocean Territory (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> BritishIndianOceanTerritory = new EnumWrapper<CountryCode>("IO");
		/// <summary>
		/// Iraq
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Iraq = new EnumWrapper<CountryCode>("IQ");
		/// <summary>
		/// Iran (Islamic Republic of)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Iran = new EnumWrapper<CountryCode>("IR");
		/// <summary>
		/// Iceland
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Iceland = new EnumWrapper<CountryCode>("IS");
		/// <summary>
		/// Italy
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Italy = new EnumWrapper<CountryCode>("IT");
		/// <summary>
		/// Jersey
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Jersey = new EnumWrapper<CountryCode>("JE");
		/// <summary>
		/// Jamaica
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Jamaica = new EnumWrapper<CountryCode>("JM");
		/// <summary>
		/// Jordan
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Jordan = new EnumWrapper<CountryCode>("JO");
		/// <summary>
		/// Japan
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Japan = new EnumWrapper<CountryCode>("JP");
		/// <summary>
		/// Kenya
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Kenya = new EnumWrapper<CountryCode>("KE");
		/// <summary>
		/// Kyrgyzstan
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Kyrgyzstan = new EnumWrapper<CountryCode>("KG");
		/// <summary>
		/// Cambodia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Cambodia = new EnumWrapper<CountryCode>("KH");
		/// <summary>
		/// Kiribati
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Kiribati = new EnumWrapper<CountryCode>("KI");
		/// <summary>
		/// Comoros (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Comoros = new EnumWrapper<CountryCode>("KM");
		/// <summary>
		/// Saint Kitts and Nevis
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SaintKittsAndNevis = new EnumWrapper<CountryCode>("KN");
		/// <summary>
		/// Korea (the Democratic People's Republic of)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> DemocracticPeoplesRepublicOfKorea = new EnumWrapper<CountryCode>("KP");
		/// <summary>
		/// Korea (the Republic of)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> RepublicOfKorea = new EnumWrapper<CountryCode>("KR");
		/// <summary>
		/// Kuwait
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Kuwait = new EnumWrapper<CountryCode>("KW");
		/// <summary>
		/// Cayman Islands (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> CaymanIslands = new EnumWrapper<CountryCode>("KY");
		/// <summary>
		/// Kazakhstan
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Kazakhstan = new EnumWrapper<CountryCode>("KZ");
		/// <summary>
		/// Lao People's Democratic Republic (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> LaoPeoplesDemocraticRepublic = new EnumWrapper<CountryCode>("LA");
		/// <summary>
		/// Lebanon
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Lebanon = new EnumWrapper<CountryCode>("LB");
		/// <summary>
		/// Saint Lucia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SaintLucia = new EnumWrapper<CountryCode>("LC");
		/// <summary>
		/// Liechtenstein
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Liechtenstein = new EnumWrapper<CountryCode>("LI");
		/// <summary>
		/// Sri Lanka
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SriLanka = new EnumWrapper<CountryCode>("LK");
		/// <summary>
		/// Liberia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Liberia = new EnumWrapper<CountryCode>("LR");
		/// <summary>
		/// Lesotho
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Lesotho = new EnumWrapper<CountryCode>("LS");
		/// <summary>
		/// Lithuania
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Lithuania = new EnumWrapper<CountryCode>("LT");
		/// <summary>
		/// Luxembourg
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Luxembourg = new EnumWrapper<CountryCode>("LU");
		/// <summary>
		/// Latvia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Latvia = new EnumWrapper<CountryCode>("LV");
		/// <summary>
		/// Libya
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Libya = new EnumWrapper<CountryCode>("LY");
		/// <summary>
		/// Morocco
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Morocco = new EnumWrapper<CountryCode>("MA");
		/// <summary>
		/// Monaco
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Monaco = new EnumWrapper<CountryCode>("MC");
		/// <summary>
		/// Moldova (the Republic of)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> RepublicOfMoldova = new EnumWrapper<CountryCode>("MD");
		/// <summary>
		/// Montenegro
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Montenegro = new EnumWrapper<CountryCode>("ME");
		/// <summary>
		/// Saint Martin (French part)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SaintMartinFrenchPart = new EnumWrapper<CountryCode>("MF");
		/// <summary>
		/// Madagascar
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Madagascar = new EnumWrapper<CountryCode>("MG");
		/// <summary>
		/// Marshall Islands (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> MarshallIslands = new EnumWrapper<CountryCode>("MH");
		/// <summary>
		/// North Macedonia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> NorthMacedonia = new EnumWrapper<CountryCode>("MK");
		/// <summary>
		/// Mali
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Mali = new EnumWrapper<CountryCode>("ML");
		/// <summary>
		/// Myanmar
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Myanmar = new EnumWrapper<CountryCode>("MM");
		/// <summary>
		/// Mongolia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Mongolia = new EnumWrapper<CountryCode>("MN");
		/// <summary>
		/// Macao
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Macao = new EnumWrapper<CountryCode>("MO");
		/// <summary>
		/// Northern Mariana Islands (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> NorthernMarianaIslands = new EnumWrapper<CountryCode>("MP");
		/// <summary>
		/// Martinique
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Martinique = new EnumWrapper<CountryCode>("MQ");
		/// <summary>
		/// Mauritania
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Mauritania = new EnumWrapper<CountryCode>("MR");
		/// <summary>
		/// Montserrat
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Montserrat = new EnumWrapper<CountryCode>("MS");
		/// <summary>
		/// Malta
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Malta = new EnumWrapper<CountryCode>("MT");
		/// <summary>
		/// Mauritius
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Mauritius = new EnumWrapper<CountryCode>("MU");
		/// <summary>
		/// Maldives
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Maldives = new EnumWrapper<CountryCode>("MV");
		/// <summary>
		/// Malawi
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Malawi = new EnumWrapper<CountryCode>("MW");
		/// <summary>
		/// Mexico
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Mexico = new EnumWrapper<CountryCode>("MX");
		/// <summary>
		/// Malaysia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Malaysia = new EnumWrapper<CountryCode>("MY");
		/// <summary>
		/// Mozambique
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Mozambique = new EnumWrapper<CountryCode>("MZ");
		/// <summary>
		/// Namibia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Namibia = new EnumWrapper<CountryCode>("NA");
		/// <summary>
		/// New Caledonia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> NewCaledonia = new EnumWrapper<CountryCode>("NC");
		/// <summary>
		/// Niger (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Niger = new EnumWrapper<CountryCode>("NE");
		/// <summary>
		/// Norfolk Island
		/// </summary>
		public static readonly EnumWrapper<CountryCode> NorfolkIsland = new EnumWrapper<CountryCode>("NF");
		/// <summary>
		/// Nigeria
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Nigeria = new EnumWrapper<CountryCode>("NG");
		/// <summary>
		/// Nicaragua
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Nicaragua = new EnumWrapper<CountryCode>("NI");
		/// <summary>
		/// Netherlands (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Netherlands = new EnumWrapper<CountryCode>("NL");
		/// <summary>
		/// Norway
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Norway = new EnumWrapper<CountryCode>("NO");
		/// <summary>
		/// Nepal
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Nepal = new EnumWrapper<CountryCode>("NP");
		/// <summary>
		/// Nauru
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Nauru = new EnumWrapper<CountryCode>("NR");
		/// <summary>
		/// Niue
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Niue = new EnumWrapper<CountryCode>("NU");
		/// <summary>
		/// New Zealand
		/// </summary>
		public static readonly EnumWrapper<CountryCode> NewZealand = new EnumWrapper<CountryCode>("NZ");
		/// <summary>
		/// Oman
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Oman = new EnumWrapper<CountryCode>("OM");
		/// <summary>
		/// Panama
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Panama = new EnumWrapper<CountryCode>("PA");
		/// <summary>
		/// Peru
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Peru = new EnumWrapper<CountryCode>("PE");
		/// <summary>
		/// French Polynesia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> FrenchPolynesia = new EnumWrapper<CountryCode>("PF");
		/// <summary>
		/// Papua New Guinea
		/// </summary>
		public static readonly EnumWrapper<CountryCode> PapuaNewGuinea = new EnumWrapper<CountryCode>("PG");
		/// <summary>
		/// Philippines (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Philippines = new EnumWrapper<CountryCode>("PH");
		/// <summary>
		/// Pakistan
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Pakistan = new EnumWrapper<CountryCode>("PK");
		/// <summary>
		/// Poland
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Poland = new EnumWrapper<CountryCode>("PL");
		/// <summary>
		/// Saint Pierre and Miquelon
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SaintPierreAndMiquelon = new EnumWrapper<CountryCode>("PM");
		/// <summary>
		/// Pitcairn
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Pitcairn = new EnumWrapper<CountryCode>("PN");
		/// <summary>
		/// Puerto Rico
		/// </summary>
		public static readonly EnumWrapper<CountryCode> PuertoRico = new EnumWrapper<CountryCode>("PR");
		/// <summary>
		/// Palestine, State of
		/// </summary>
		public static readonly EnumWrapper<CountryCode> StateOfPalestine = new EnumWrapper<CountryCode>("PS");
		/// <summary>
		/// Portugal
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Portugal = new EnumWrapper<CountryCode>("PT");
		/// <summary>
		/// Palau
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Palau = new EnumWrapper<CountryCode>("PW");
		/// <summary>
		/// Paraguay
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Paraguay = new EnumWrapper<CountryCode>("PY");
		/// <summary>
		/// Qatar
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Qatar = new EnumWrapper<CountryCode>("QA");
		/// <summary>
		/// Réunion
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Réunion = new EnumWrapper<CountryCode>("RE");
		/// <summary>
		/// Romania
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Romania = new EnumWrapper<CountryCode>("RO");
		/// <summary>
		/// Serbia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Serbia = new EnumWrapper<CountryCode>("RS");
		/// <summary>
		/// Russian Federation (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> RussianFederation = new EnumWrapper<CountryCode>("RU");
		/// <summary>
		/// Rwanda
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Rwanda = new EnumWrapper<CountryCode>("RW");
		/// <summary>
		/// Saudi Arabia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SaudiArabia = new EnumWrapper<CountryCode>("SA");
		/// <summary>
		/// Solomon Islands
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SolomonIslands = new EnumWrapper<CountryCode>("SB");
		/// <summary>
		/// Seychelles
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Seychelles = new EnumWrapper<CountryCode>("SC");
		/// <summary>
		/// Sudan (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Sudan = new EnumWrapper<CountryCode>("SD");
		/// <summary>
		/// Sweden
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Sweden = new EnumWrapper<CountryCode>("SE");
		/// <summary>
		/// Singapore
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Singapore = new EnumWrapper<CountryCode>("SG");
		/// <summary>
		/// Saint Helena, Ascension and Tristan da Cunha
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SaintHelenaAscensionAndTristanDaCunha = new EnumWrapper<CountryCode>("SH");
		/// <summary>
		/// Slovenia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Slovenia = new EnumWrapper<CountryCode>("SI");
		/// <summary>
		/// Svalbard and Jan Mayen
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SvalbardAndJanMayen = new EnumWrapper<CountryCode>("SJ");
		/// <summary>
		/// Slovakia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Slovakia = new EnumWrapper<CountryCode>("SK");
		/// <summary>
		/// Sierra Leone
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SierraLeone = new EnumWrapper<CountryCode>("SL");
		/// <summary>
		/// San Marino
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SanMarino = new EnumWrapper<CountryCode>("SM");
		/// <summary>
		/// Senegal
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Senegal = new EnumWrapper<CountryCode>("SN");
		/// <summary>
		/// Somalia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Somalia = new EnumWrapper<CountryCode>("SO");
		/// <summary>
		/// Suriname
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Suriname = new EnumWrapper<CountryCode>("SR");
		/// <summary>
		/// South Sudan
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SouthSudan = new EnumWrapper<CountryCode>("SS");
		/// <summary>
		/// Sao Tome and Principe
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SaoTomeAndPrincipe = new EnumWrapper<CountryCode>("ST");
		/// <summary>
		/// El Salvador
		/// </summary>
		public static readonly EnumWrapper<CountryCode> ElSalvador = new EnumWrapper<CountryCode>("SV");
		/// <summary>
		/// Sint Maarten (Dutch part)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SintMaartenDutchPart = new EnumWrapper<CountryCode>("SX");
		/// <summary>
		/// Syrian Arab Republic
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SyrianArabRepublic = new EnumWrapper<CountryCode>("SY");
		/// <summary>
		/// Eswatini
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Eswatini = new EnumWrapper<CountryCode>("SZ");
		/// <summary>
		/// Turks and Caicos Islands (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> TurksAndCaicosIslands = new EnumWrapper<CountryCode>("TC");
		/// <summary>
		/// Chad
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Chad = new EnumWrapper<CountryCode>("TD");
		/// <summary>
		/// French Southern Territories (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> FrenchSouthernTerritories = new EnumWrapper<CountryCode>("TF");
		/// <summary>
		/// Togo
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Togo = new EnumWrapper<CountryCode>("TG");
		/// <summary>
		/// Thailand
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Thailand = new EnumWrapper<CountryCode>("TH");
		/// <summary>
		/// Tajikistan
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Tajikistan = new EnumWrapper<CountryCode>("TJ");
		/// <summary>
		/// Tokelau
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Tokelau = new EnumWrapper<CountryCode>("TK");
		/// <summary>
		/// Timor-Leste
		/// </summary>
		public static readonly EnumWrapper<CountryCode> TimorLeste = new EnumWrapper<CountryCode>("TL");
		/// <summary>
		/// Turkmenistan
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Turkmenistan = new EnumWrapper<CountryCode>("TM");
		/// <summary>
		/// Tunisia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Tunisia = new EnumWrapper<CountryCode>("TN");
		/// <summary>
		/// Tonga
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Tonga = new EnumWrapper<CountryCode>("TO");
		/// <summary>
		/// Turkey
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Turkey = new EnumWrapper<CountryCode>("TR");
		/// <summary>
		/// Trinidad and Tobago
		/// </summary>
		public static readonly EnumWrapper<CountryCode> TrinidadAndTobago = new EnumWrapper<CountryCode>("TT");
		/// <summary>
		/// Tuvalu
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Tuvalu = new EnumWrapper<CountryCode>("TV");
		/// <summary>
		/// Taiwan (Province of China)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Taiwan = new EnumWrapper<CountryCode>("TW");
		/// <summary>
		/// Tanzania, United Republic of
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UnitedRepublicOfTanzania = new EnumWrapper<CountryCode>("TZ");
		/// <summary>
		/// Ukraine
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Ukraine = new EnumWrapper<CountryCode>("UA");
		/// <summary>
		/// Uganda
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Uganda = new EnumWrapper<CountryCode>("UG");
		/// <summary>
		/// United States Minor Outlying Islands (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UnitedStatesMinorOutlyingIslands = new EnumWrapper<CountryCode>("UM");
		/// <summary>
		/// United States of America (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UnitedStatesOfAmerica = new EnumWrapper<CountryCode>("US");
		/// <summary>
		/// Uruguay
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Uruguay = new EnumWrapper<CountryCode>("UY");
		/// <summary>
		/// Uzbekistan
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Uzbekistan = new EnumWrapper<CountryCode>("UZ");
		/// <summary>
		/// Holy See (the)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> HolySee = new EnumWrapper<CountryCode>("VA");
		/// <summary>
		/// Saint Vincent and the Grenadines
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SaintVincentAndTheGrenadines = new EnumWrapper<CountryCode>("VC");
		/// <summary>
		/// Venezuela (Bolivarian Republic of)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Venezuela = new EnumWrapper<CountryCode>("VE");
		/// <summary>
		/// Virgin Islands (British)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> BritishVirginIslands = new EnumWrapper<CountryCode>("VG");
		/// <summary>
		/// Virgin Islands (U.S.)
		/// </summary>
		public static readonly EnumWrapper<CountryCode> USVirginIslands = new EnumWrapper<CountryCode>("VI");
		/// <summary>
		/// Viet Nam
		/// </summary>
		public static readonly EnumWrapper<CountryCode> VietNam = new EnumWrapper<CountryCode>("VN");
		/// <summary>
		/// Vanuatu
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Vanuatu = new EnumWrapper<CountryCode>("VU");
		/// <summary>
		/// Wallis and Futuna
		/// </summary>
		public static readonly EnumWrapper<CountryCode> WallisAndFutuna = new EnumWrapper<CountryCode>("WF");
		/// <summary>
		/// Samoa
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Samoa = new EnumWrapper<CountryCode>("WS");
		/// <summary>
		/// Yemen
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Yemen = new EnumWrapper<CountryCode>("YE");
		/// <summary>
		/// Mayotte
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Mayotte = new EnumWrapper<CountryCode>("YT");
		/// <summary>
		/// South Africa
		/// </summary>
		public static readonly EnumWrapper<CountryCode> SouthAfrica = new EnumWrapper<CountryCode>("ZA");
		/// <summary>
		/// Zambia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Zambia = new EnumWrapper<CountryCode>("ZM");
		/// <summary>
		/// Zimbabwe
		/// </summary>
		public static readonly EnumWrapper<CountryCode> Zimbabwe = new EnumWrapper<CountryCode>("ZW");
		/// <summary>
		/// World
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNWorld = new EnumWrapper<CountryCode>("001");
		/// <summary>
		/// Africa
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNAfrica = new EnumWrapper<CountryCode>("002");
		/// <summary>
		/// North America
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNNorthAmerica = new EnumWrapper<CountryCode>("003");
		/// <summary>
		/// South America
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNSouthAmerica = new EnumWrapper<CountryCode>("005");
		/// <summary>
		/// Oceania
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNOceania = new EnumWrapper<CountryCode>("009");
		/// <summary>
		/// Western Africa
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNWesternAfrica = new EnumWrapper<CountryCode>("011");
		/// <summary>
		/// Central America
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNCentralAmerica = new EnumWrapper<CountryCode>("013");
		/// <summary>
		/// Eastern Africa
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNEasternAfrica = new EnumWrapper<CountryCode>("014");
		/// <summary>
		/// Northern Africa
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNNorthernAfrica = new EnumWrapper<CountryCode>("015");
		/// <summary>
		/// Middle Africa
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNMiddleAfrica = new EnumWrapper<CountryCode>("017");
		/// <summary>
		/// Southern Africa
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNSouthernAfrica = new EnumWrapper<CountryCode>("018");
		/// <summary>
		/// Americas
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNAmericas = new EnumWrapper<CountryCode>("019");
		/// <summary>
		/// Northern America
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNNorthernAmerica = new EnumWrapper<CountryCode>("021");
		/// <summary>
		/// Angola
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNAngola = new EnumWrapper<CountryCode>("024");
		/// <summary>
		/// Caribbean
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNCaribbean = new EnumWrapper<CountryCode>("029");
		/// <summary>
		/// Eastern Asia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNEasternAsia = new EnumWrapper<CountryCode>("030");
		/// <summary>
		/// Southern Asia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNSouthernAsia = new EnumWrapper<CountryCode>("034");
		/// <summary>
		/// South-Eastern Asia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNSouthEasternAsia = new EnumWrapper<CountryCode>("035");
		/// <summary>
		/// Southern Europe
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNSouthernEurope = new EnumWrapper<CountryCode>("039");
		/// <summary>
		/// Australia and New Zealand
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNAustraliaAndNewZealand = new EnumWrapper<CountryCode>("053");
		/// <summary>
		/// Melanesia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNMelanesia = new EnumWrapper<CountryCode>("054");
		/// <summary>
		/// Micronesia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNMicronesia = new EnumWrapper<CountryCode>("057");
		/// <summary>
		/// Polynesia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNPolynesia = new EnumWrapper<CountryCode>("061");
		/// <summary>
		/// Asia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNAsia = new EnumWrapper<CountryCode>("142");
		/// <summary>
		/// Central Asia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNCentralAsia = new EnumWrapper<CountryCode>("143");
		/// <summary>
		/// Western Asia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNWesternAsia = new EnumWrapper<CountryCode>("145");
		/// <summary>
		/// Europe
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNEurope = new EnumWrapper<CountryCode>("150");
		/// <summary>
		/// Eastern Europe and Northern Asia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNEasternEuropeAndNorthernAsia = new EnumWrapper<CountryCode>("151");
		/// <summary>
		/// Northern Europe
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNNorthernEurope = new EnumWrapper<CountryCode>("154");
		/// <summary>
		/// Western Europe
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNWesternEurope = new EnumWrapper<CountryCode>("155");
		/// <summary>
		/// Sub-Saharan Africa
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNSubSaharanAfrica = new EnumWrapper<CountryCode>("202");
		/// <summary>
		/// Latin America and the Caribbean
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNLatinAmericaAndCaribbean = new EnumWrapper<CountryCode>("419");
		/// <summary>
		/// Mongolia
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNMongolia = new EnumWrapper<CountryCode>("496");
		/// <summary>
		/// New Zealand
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNNewZealand = new EnumWrapper<CountryCode>("554");
		/// <summary>
		/// Panama
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNPanama = new EnumWrapper<CountryCode>("591");
		/// <summary>
		/// Switzerland
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNSwitzerland = new EnumWrapper<CountryCode>("756");
		/// <summary>
		/// Channel Islands
		/// </summary>
		public static readonly EnumWrapper<CountryCode> UNChannelIslands = new EnumWrapper<CountryCode>("830");
	}

	#endregion
}
