/*
 * Holds the string names the missions share, so each scene, knot, character, object and layer name
 * is spelt once. Each value is the literal the scene loader, Ink story or object manager uses; for
 * instance, SC_RICH_A1 is Rich_a1, the theater quadrant built by the scene code.
 */
namespace Unwilling
{
    /// <summary>
    /// Names shared by the missions: scenes (SC_), Ink conversation knots (CNV_) and just-text knots (JT_),
    /// characters (CHAR_), mission objects (O_A_), character placements (C_B_) and sorting layers (LAYER_).
    /// </summary>
    public static class Constants
    {
        public const string SC_RICH_A1 = "Rich_a1";
        public const string SC_CENTRAL_A2 = "Central_a2";
        public const string SC_CENTRAL_D3 = "Central_d3";
        public const string SC_CENTRAL_E5 = "Central_e5";
        public const string SC_CENTRAL_G7 = "Central_g7";
        public const string SC_POOR_D2 = "Poor_d2";
        public const string SC_ANCIENTLAIR = "Ancient_Lair";

        public const string CHAR_SAUL = "SAUL";
        public const string CHAR_MYLES = "MYLES";
        public const string CHAR_HARRIET = "HARRIET";

        public const string CNV_ASESINATOS_SAUL = "ASESINATOS_SAUL";
        public const string CNV_SEMANA_SANGRE_HARRIET_ARRESTAR = "SEMANA_SANGRE_HARRIET_ARRESTAR";
        public const string CNV_SABADO_POBRE_DISCURSO = "SABADO_POBRE_DISCURSO";
        public const string CNV_SABADO_POBRE_MYLES_QUEMA = "SABADO_POBRE_MYLES_QUEMA";
        public const string CNV_SABADO_POBRE_IGLESIA = "SABADO_POBRE_IGLESIA";
        public const string CNV_SABADO_RICO_WALLACE = "SABADO_RICO_WALLACE";

        public const string JT_TEATRO_QUEMA_AVISO = "TEATRO_QUEMA_AVISO";
        public const string JT_SABADO_POBRE_MARCHA = "SABADO_POBRE_MARCHA";

        public const string O_A_SAUL_DEAD = "SAUL_DEAD";
        public const string O_A_DEFAULT_CHAIRS = "DEFAULT_CHAIRS";
        public const string O_A_BIG_CROWD_POOR = "BIG_CROWD_POOR";
        public const string O_A_SMALL_CROWD_POOR = "SMALL_CROWD_POOR";
        public const string O_A_MYLES_SATURDAY = "MYLES_SATURDAY";

        /// <summary>
        /// O_A_SAUL_DEAD and C_B_SAUL_DEAD share the value SAUL_DEAD; only the prefix tells which
        /// kind of name is meant, not the string itself.
        /// </summary>
        public const string C_B_SAUL_DEAD = "SAUL_DEAD";

        /// <summary>
        /// These must match the sorting layer names exactly, including the space-free MG_Interior
        /// and the hyphen in Mid-Ground.
        /// </summary>
        public const string LAYER_MG_INTERIOR = "MG_Interior";
        public const string LAYER_MIDGROUND = "Mid-Ground";
    }
}
