// SKELETON: temporary empty types, replaced by the real classes
