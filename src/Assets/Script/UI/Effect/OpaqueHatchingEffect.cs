/**
 * Hachures opaques, à la place des hachures de la scène quand le journal ou l'inventaire est ouvert
 */
public class OpaqueHatchingEffect : HatchingEffect {
}
